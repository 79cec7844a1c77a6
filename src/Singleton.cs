using UnityEngine;

/// <summary>
/// One shared component per type. Instance returns the live component in the scene, or creates it
/// on a new object named after the type that survives scene loads.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T Instance
	{
		get
		{
			// A destroyed component compares equal to null, so it is looked up or made again.
			if (instance == null)
			{
				instance = FindObjectOfType<T>();
				if (instance == null)
				{
					GameObject owner = new GameObject(typeof(T).Name);
					DontDestroyOnLoad(owner);
					instance = owner.AddComponent<T>();
				}
			}
			return instance;
		}
	}
}
