using System;
using UnityEngine;

/// <summary>
/// Keeps the server clock: the serverTime of the last reply plus the real time passed since it
/// arrived. Before the first reply the device clock stands in for it.
/// </summary>
public class GameState
{
	private static GameState instance;

	/// <summary>
	/// Server time in seconds at the moment serverTimeReceivedAt was taken.
	/// </summary>
	private int lastServerTime;
	private float serverTimeReceivedAt;

	public static GameState Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameState();
			}
			return instance;
		}
	}

	public GameState()
	{
		lastServerTime = (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
		serverTimeReceivedAt = Time.realtimeSinceStartup;
	}

	public int EstimatedServerTime
	{
		get
		{
			return lastServerTime + (int)(Time.realtimeSinceStartup - serverTimeReceivedAt);
		}
	}

	/// <summary>
	/// Called for every reply. Replies without a server time (0, e.g. an unreadable reply) keep the
	/// previous estimate.
	/// </summary>
	public void UpdateWithNetworkResponse(NetworkResponse response)
	{
		int serverTime = response.ServerTime;
		if (serverTime <= 0)
		{
			return;
		}
		lastServerTime = serverTime;
		serverTimeReceivedAt = Time.realtimeSinceStartup;
	}
}
