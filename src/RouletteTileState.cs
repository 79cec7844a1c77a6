using System;
using Boomlagoon.JSON;

/// <summary>
/// One wheel tile: what it gives and its position on the wheel. Parsed from a "roulettePrizes"
/// entry {"productType":"Gold","amount":5000} (the config then sets prizeIndex) or a
/// "rouletteChargedTiles" entry, which also carries "prizeIndex".
/// </summary>
public class RouletteTileState
{
	public PrizeType productType;
	public int amount;

	/// <summary>
	/// Position in GameConfig.rouletteTiles; -1 until known.
	/// </summary>
	public int prizeIndex = -1;

	public RouletteTileState(JSONObject json)
	{
		if (json.ContainsKey("productType"))
		{
			productType = (PrizeType)Enum.Parse(typeof(PrizeType), json.GetString("productType"));
		}
		if (json.ContainsKey("amount"))
		{
			amount = json.GetInt("amount");
		}
		if (json.ContainsKey("prizeIndex"))
		{
			prizeIndex = json.GetInt("prizeIndex");
		}
	}
}
