using UnityEngine;

/// <summary>
/// Burst of spin icons with sparkles (prefab "Common/Particles/SpinsBurstPSAcceptOne"). Set up by
/// chained calls right after it is made; it plays on its first frame.
/// </summary>
public class SpinsBurstPS : MonoBehaviour
{
	/// <summary>
	/// Defaults: the system on this object and the one on the child "Sparkles".
	/// </summary>
	public ParticleSystem spins;
	public ParticleSystem sparkles;

	void Awake()
	{
		if (spins == null)
			spins = GetComponent<ParticleSystem>();
		if (sparkles == null)
		{
			Transform child = transform.Find("Sparkles");
			if (child != null)
				sparkles = child.GetComponent<ParticleSystem>();
		}
	}

	void Start()
	{
		if (spins != null)
			spins.Play();
		if (sparkles != null)
			sparkles.Play();
	}

	public SpinsBurstPS SetStartPosition(Vector3 position)
	{
		transform.position = position;
		return this;
	}

	public SpinsBurstPS SetRotation(Quaternion rotation)
	{
		transform.rotation = rotation;
		return this;
	}

	/// <summary>
	/// amount spin icons burst out after delay seconds.
	/// </summary>
	public SpinsBurstPS SetSpinsAmount(int amount, float delay)
	{
		if (spins != null)
			spins.emission.SetBursts(new ParticleSystem.Burst[] { new ParticleSystem.Burst(delay, (short)amount) });
		return this;
	}

	public SpinsBurstPS SetSparklesAmount(int amount, float delay)
	{
		if (sparkles != null)
			sparkles.emission.SetBursts(new ParticleSystem.Burst[] { new ParticleSystem.Burst(delay, (short)amount) });
		return this;
	}

	/// <summary>
	/// Removes the burst after the given seconds.
	/// </summary>
	public SpinsBurstPS SetDestroy(float delay)
	{
		Utils.Destroy(gameObject, delay);
		return this;
	}
}
