/*
 * Builds one island's per-zone upgrade prices and its resource refill settings from JSON. The
 * constructor needs a price array in islandPrices for every ZoneType member, looked up by its enum
 * name. ZoneUpgradeCount adds up those arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Boomlagoon.JSON;

public class IslandConfig
{
	public IslandConfig(string islandName, string displayName, JSONObject islandPrices, JSONObject islandResourceGeneration)
	{
		this.islandName = islandName;
		this.displayName = displayName;
		this.zonePrices = new Dictionary<ZoneType, List<int>>();
		// Walks every ZoneType value, so adding an enum member requires a matching key in each
		// island's prices.
		foreach (ZoneType zoneType in (ZoneType[])Enum.GetValues(typeof(ZoneType)))
		{
			this.zonePrices[zoneType] = new List<int>();
			foreach (JSONValue priceValue in islandPrices.GetArray(zoneType.ToString()))
			{
				this.zonePrices[zoneType].Add(priceValue.Int);
			}
		}
		this.resourceRefillDuration = islandResourceGeneration.GetInt("refillDuration");
		this.resourceAmount = islandResourceGeneration.GetInt("amount");
	}

	public int ZoneUpgradeCount
	{
		get
		{
			// The total number of prices across all zones. For example, zones with 3 and 4 prices
			// give 7.
			return this.zonePrices.Values.Sum((List<int> prices) => prices.Count);
		}
	}

	public string displayName;

	public string islandName;

	public Dictionary<ZoneType, List<int>> zonePrices;

	public int resourceRefillDuration;

	public int resourceAmount;
}
