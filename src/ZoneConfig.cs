/*
 * Parses one zone's name and level price list from JSON. upgradeCount is the number of prices, so
 * three prices give three upgrades.
 */
using System.Collections.Generic;
using Boomlagoon.JSON;

public class ZoneConfig
{
	public ZoneConfig(ZoneType zone, JSONObject json)
	{
		this.zoneType = zone;
		this.prices = new List<int>(json.GetArray("levelPrices").ToIntArray());
		this.name = json.GetString("name");
	}

	public int upgradeCount
	{
		get
		{
			return this.prices.Count;
		}
	}

	public ZoneType zoneType;

	public string name;

	public List<int> prices;
}
