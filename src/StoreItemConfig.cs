/*
 * Describes a shop product as GameConfig.Init parses it. Combo products list their contents in
 * items, which is otherwise null.
 */
using System.Collections.Generic;

public class StoreItemConfig
{
	public string productId;

	public ProductType productType;

	public string title;

	public string badgeText;

	public string iconName;

	public string backgroundIconName;

	public float priceUSD;

	public int amount;

	public List<StoreItemConfig> items;
}
