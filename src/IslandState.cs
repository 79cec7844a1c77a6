using System;
using System.Collections.Generic;
using Boomlagoon.JSON;

/// <summary>
/// One island of a player: its name, the upgrade level of each zone and when its resources were
/// last collected. Parsed from an entry of the server's "islands" array:
/// {"islandName":"Greek","upgradeLevels":{"Temple":0,"Houses":0,"Farm":0,"Statue":0},"lastResourceCollectionTime":-1}
/// </summary>
public class IslandState
{
	public string islandName;

	/// <summary>
	/// Server time of the last resource collection; -1 when there was none.
	/// </summary>
	public int LastResourceCollectionTime = -1;

	public Dictionary<ZoneType, int> UpgradeLevels = new Dictionary<ZoneType, int>();

	/// <summary>
	/// An island the player has not reached yet: every zone at level 0, nothing collected.
	/// </summary>
	public IslandState(string name)
	{
		islandName = name;
		foreach (ZoneType zoneType in (ZoneType[])Enum.GetValues(typeof(ZoneType)))
		{
			UpgradeLevels[zoneType] = 0;
		}
	}

	/// <summary>
	/// isMe tells whether the island belongs to the player's own profile; both are read the same
	/// way. Zones missing from "upgradeLevels" are left out of UpgradeLevels.
	/// </summary>
	public IslandState(JSONObject json, bool isMe)
	{
		islandName = json.GetString("islandName");
		if (json.ContainsKey("upgradeLevels"))
		{
			foreach (KeyValuePair<string, JSONValue> pair in json.GetObject("upgradeLevels"))
			{
				UpgradeLevels[(ZoneType)Enum.Parse(typeof(ZoneType), pair.Key)] = pair.Value.Int;
			}
		}
		if (json.ContainsKey("lastResourceCollectionTime"))
		{
			LastResourceCollectionTime = json.GetInt("lastResourceCollectionTime");
		}
	}

	/// <summary>
	/// Needs the game config, which holds the island by name.
	/// </summary>
	public IslandConfig IslandConfig
	{
		get
		{
			return GameConfig.Instance.islands[islandName];
		}
	}

	/// <summary>
	/// True when every zone is at its top level, i.e. has bought every price of its list.
	/// </summary>
	public bool IslandComplete
	{
		get
		{
			foreach (KeyValuePair<ZoneType, List<int>> zone in IslandConfig.zonePrices)
			{
				int level;
				if (!UpgradeLevels.TryGetValue(zone.Key, out level) || level < zone.Value.Count)
				{
					return false;
				}
			}
			return true;
		}
	}
}
