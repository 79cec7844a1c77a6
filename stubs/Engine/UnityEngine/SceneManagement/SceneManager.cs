// Stand-in for UnityEngine.SceneManagement's SceneManager, Scene and LoadSceneMode (Unity engine)
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public struct Scene
	{
		readonly string m_Name;

		internal Scene(string name) { m_Name = name; }

		public string name { get { return m_Name ?? ""; } }

		// The root objects now in the scene (those kept by DontDestroyOnLoad included).
		public GameObject[] GetRootGameObjects() { return World.Roots().ToArray(); }
	}

	public static class SceneManager
	{
		static string s_ActiveScene = "";
		static string s_PendingScene;

		// Raised after a scene load has destroyed the previous scene's objects; the player builds the new scene's root objects here.
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

		public static Scene GetActiveScene()
		{
			return new Scene(s_ActiveScene);
		}

		// Takes effect at the end of the frame.
		public static void LoadScene(string sceneName)
		{
			s_PendingScene = sceneName;
		}

		internal static void ProcessPendingLoad()
		{
			string name = s_PendingScene;
			if (name == null)
				return;
			s_PendingScene = null;
			World.UnloadScene();
			s_ActiveScene = name;
			Time.LevelLoaded();
			UnityAction<Scene, LoadSceneMode> handler = sceneLoaded;
			if (handler == null)
				return;
			foreach (System.Delegate d in handler.GetInvocationList())
			{
				try
				{
					((UnityAction<Scene, LoadSceneMode>)d)(new Scene(name), LoadSceneMode.Single);
				}
				catch (System.Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		internal static void Reset()
		{
			s_ActiveScene = "";
			s_PendingScene = null;
		}
	}
}
