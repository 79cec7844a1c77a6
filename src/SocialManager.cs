using UnityEngine;

/// <summary>
/// Reports the player's achievements to the social services. Created once after the server
/// connection is up.
/// </summary>
public class SocialManager
{
	public static SocialManager Instance { get; private set; }

	public static void Create()
	{
		if (Instance == null)
			Instance = new SocialManager();
	}

	/// <summary>
	/// Reports how many islands the player has completed: every island of the history but the
	/// current one.
	/// </summary>
	public void ReportIslandComplete()
	{
		int islandsComplete = UserState.CurrentPlayer.islandHistory.Count - 1;
		Debug.Log("Island complete reported: " + islandsComplete);
		GameOpsUtils.ReportEvent("island_complete", "islands_complete", islandsComplete.ToString());
	}
}
