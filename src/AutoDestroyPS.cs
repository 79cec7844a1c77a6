/*
 * Destroys its GameObject once the attached ParticleSystem reports it is no longer alive.
 */
using UnityEngine;

public class AutoDestroyPS : MonoBehaviour {
	private void Start() {

	}

	private void Update() {
		if (!GetComponent<ParticleSystem>().IsAlive()) {
			Utils.Destroy(gameObject);
		}
	}
}
