/*
 * Holds the game's tuning values, parsed from one server JSON object. Instance creates the shared
 * object on first access with isInitialized false. Init reads every section into fields, creating
 * new lists and dictionaries each time, and sets isInitialized only after the last section parses.
 * Some keys are optional and get defaults. Enum-typed strings go through Enum.Parse, which throws
 * on names it does not know. Islands depend on islandOrder, so islandOrder is read first.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using UnityEngine;

public class GameConfig
{
	public GameConfig()
	{
	}

	public static GameConfig Instance
	{
		get
		{
			// Created on first access; the object stays unready until Init finishes.
			if (GameConfig.instance == null)
			{
				GameConfig.instance = new GameConfig();
				GameConfig.instance.isInitialized = false;
			}
			return GameConfig.instance;
		}
	}

	public void Init(JSONObject json)
	{
		Debug.Log(json);
		this.configHash = json.GetString("configHash");
		this.spinsRefillInterval = json.GetInt("spinsRefillInterval");
		this.spinsRefillAmount = json.GetInt("spinsRefillAmount");
		this.spinsMax = json.GetInt("spinsMax");
		// A new list is built on each Init, so calling Init again replaces the values instead of
		// adding to them.
		this.spinsMaxes = new List<int>();
		foreach (JSONValue spinsMaxValue in json.GetArray("spinsMaxes"))
		{
			this.spinsMaxes.Add(spinsMaxValue.Int);
		}
		this.serverPingInterval = json.GetInt("serverPingInterval");
		this.serverPingIntervalWhenWaitingForPingResponse = json.GetInt("serverPingIntervalWhenWaitingForPingResponse");
		this.serverRetryInterval = json.GetInt("serverRetryInterval");
		this.serverConnectionTimout = json.GetInt("serverConnectionTimout");
		this.serverConnectionSpinnerThreshold = json.GetInt("serverConnectionSpinnerThreshold");
		this.rouletteChargedTileGlory = json.GetInt("rouletteChargedTileGlory");
		this.rouletteChargedTileDuration = json.GetInt("rouletteChargedTileDuration");
		JSONArray stealPrizeRatiosJson = json.GetArray("stealPrizeRatios");
		// Reads exactly the first three entries; any extra entries are ignored.
		this.stealPrizeRatios = new float[]
		{
			(float)stealPrizeRatiosJson[0].Number,
			(float)stealPrizeRatiosJson[1].Number,
			(float)stealPrizeRatiosJson[2].Number
		};
		this.stealBonusMultipliers = new List<float>();
		foreach (JSONValue multiplierValue in json.GetArray("stealBonusMultipliers"))
		{
			this.stealBonusMultipliers.Add((float)multiplierValue.Number);
		}
		this.chargedTileGoldPrizes = new List<int>();
		foreach (JSONValue goldPrizeValue in json.GetArray("rouletteChargedTileGoldPrizes"))
		{
			this.chargedTileGoldPrizes.Add(goldPrizeValue.Int);
		}
		this.friendSpinsGiftAmount = json.GetInt("friendSpinsGiftAmount");
		JSONObject fbConnectRewardJson = json.GetObject("fbConnectReward");
		// Enum.Parse matches the PrizeType name case-sensitively and throws if the name is not a
		// member.
		this.fbConnectReward = new FBConnectReward((PrizeType)Enum.Parse(typeof(PrizeType), fbConnectRewardJson.GetString("productType")), fbConnectRewardJson.GetInt("amount"));
		JSONObject newFBFriendRewardJson = json.GetObject("newFBFriendReward");
		this.newFBFriendReward = new FBConnectReward((PrizeType)Enum.Parse(typeof(PrizeType), newFBFriendRewardJson.GetString("productType")), newFBFriendRewardJson.GetInt("amount"));
		JSONObject installFromWebRewardJson = json.GetObject("installFromWebReward");
		this.installFromWebReward = new FBConnectReward((PrizeType)Enum.Parse(typeof(PrizeType), installFromWebRewardJson.GetString("productType")), installFromWebRewardJson.GetInt("amount"));
		JSONObject likeUsRewardJson = json.GetObject("likeUsReward");
		this.likeUsReward = new FBConnectReward((PrizeType)Enum.Parse(typeof(PrizeType), likeUsRewardJson.GetString("productType")), likeUsRewardJson.GetInt("amount"));
		this.rouletteTiles = new List<RouletteTileState>();
		foreach (JSONValue prizeValue in json.GetArray("roulettePrizes"))
		{
			RouletteTileState rouletteTileState = new RouletteTileState(prizeValue.Obj);
			// The tile index is its position in roulettePrizes. For example, the third prize gets
			// prizeIndex 2.
			rouletteTileState.prizeIndex = this.rouletteTiles.Count;
			this.rouletteTiles.Add(rouletteTileState);
		}
		this.friendSpinsGiftCooldown = json.GetInt("friendSpinsGiftCooldown");
		this.timeBetweenFirstIslandCompleteAndShopButtonDisplay = json.GetInt("timeBetweenFirstIslandCompleteAndShopButtonDisplay");
		this.islandCompleteSpinsReward = json.GetInt("islandCompleteSpinsReward");
		// Both store sections go into one dictionary keyed by productId. A missing section is
		// skipped. When two entries share an ID, the later one wins, so specialOfferStoreItems
		// overrides spinsStoreItems.
		this.storeItems = new Dictionary<string, StoreItemConfig>();
		foreach (string key in new string[]
		{
			"spinsStoreItems",
			"specialOfferStoreItems"
		})
		{
			if (json.ContainsKey(key))
			{
				foreach (KeyValuePair<string, JSONValue> storeItemEntry in json.GetObject(key))
				{
					JSONObject itemJson = storeItemEntry.Value.Obj;
					StoreItemConfig storeItemConfig = new StoreItemConfig();
					storeItemConfig.productId = itemJson.GetString("productId");
					storeItemConfig.productType = (ProductType)Enum.Parse(typeof(ProductType), itemJson.GetString("productType"));
					storeItemConfig.title = itemJson.GetString("title");
					if (itemJson.ContainsKey("backgroundIconName"))
					{
						storeItemConfig.backgroundIconName = itemJson.GetString("backgroundIconName");
					}
					if (itemJson.ContainsKey("iconName"))
					{
						storeItemConfig.iconName = itemJson.GetString("iconName");
					}
					// Price and amount default to 0 when absent. Missing badge and icon strings
					// stay null.
					storeItemConfig.priceUSD = 0f;
					if (itemJson.ContainsKey("price"))
					{
						storeItemConfig.priceUSD = itemJson.GetFloat("price");
					}
					storeItemConfig.amount = 0;
					if (itemJson.ContainsKey("amount"))
					{
						storeItemConfig.amount = itemJson.GetInt("amount");
					}
					if (itemJson.ContainsKey("badgeText"))
					{
						storeItemConfig.badgeText = itemJson.GetString("badgeText");
					}
					// A combo's contents are attached only when the item names a comboId that
					// exists under "combos"; otherwise items stays null.
					if (itemJson.ContainsKey("comboId") && json.ContainsKey("combos") && json.GetObject("combos").ContainsKey(itemJson.GetString("comboId")))
					{
						storeItemConfig.items = new List<StoreItemConfig>();
						foreach (JSONValue comboItemValue in json.GetObject("combos").GetObject(itemJson.GetString("comboId")).GetArray("items"))
						{
							JSONObject comboItemJson = comboItemValue.Obj;
							StoreItemConfig comboItemConfig = new StoreItemConfig();
							comboItemConfig.productType = (ProductType)Enum.Parse(typeof(ProductType), comboItemJson.GetString("productType"));
							if (comboItemJson.ContainsKey("iconName"))
							{
								comboItemConfig.iconName = comboItemJson.GetString("iconName");
							}
							comboItemConfig.amount = 0;
							if (comboItemJson.ContainsKey("amount"))
							{
								comboItemConfig.amount = comboItemJson.GetInt("amount");
							}
							storeItemConfig.items.Add(comboItemConfig);
						}
					}
					this.storeItems[storeItemConfig.productId] = storeItemConfig;
				}
			}
		}
		this.videoRewardItemConfigs = new Dictionary<string, VideoRewardConfig>();
		foreach (KeyValuePair<string, JSONValue> videoRewardEntry in json.GetObject("videoRewardsItems"))
		{
			JSONObject videoRewardJson = videoRewardEntry.Value.Obj;
			// Unlike storeItems, this uses Add, so a repeated productId throws instead of
			// overwriting.
			this.videoRewardItemConfigs.Add(videoRewardJson.GetString("productId"), new VideoRewardConfig(videoRewardJson.GetString("productId"), videoRewardJson.GetInt("cooldown")));
		}
		this.spinsBeforeShowingVideoRewards = json.GetInt("spinsBeforeShowingVideoRewards");
		this.maxIslandsOnWeb = json.GetInt("maxIslandsOnWeb");
		this.assetBundlesVersionName = json.GetString("assetBundlesVersionName");
		this.islandOrder = new List<string>();
		foreach (JSONValue islandValue in json.GetArray("islandOrder"))
		{
			this.islandOrder.Add(islandValue.Str);
		}
		this.zonesOrder = new List<ZoneType>();
		foreach (JSONValue zoneValue in json.GetArray("zonesOrder"))
		{
			this.zonesOrder.Add((ZoneType)Enum.Parse(typeof(ZoneType), zoneValue.Str));
		}
		JSONObject islandDisplayNames = json.GetObject("islandDisplayNames");
		JSONObject allIslandPrices = json.GetObject("islandPrices");
		JSONArray islandResourceGeneration = json.GetArray("islandResourceGeneration");
		this.islands = new Dictionary<string, IslandConfig>();
		int islandIndex = 0;
		// The nth island in islandOrder takes the nth entry of islandResourceGeneration. For
		// example, with order ["a","b"], island "b" uses entry 1. Names and prices are looked up
		// by island name.
		foreach (string islandName in this.islandOrder)
		{
			string displayName = islandDisplayNames.GetString(islandName);
			JSONObject islandPrices = allIslandPrices.GetObject(islandName);
			this.islands[islandName] = new IslandConfig(islandName, displayName, islandPrices, islandResourceGeneration[islandIndex].Obj);
			islandIndex++;
		}
		this.onboardingJson = json.GetObject("onboarding");
		// Only velocity and slots are read from the JSON; stopDuration keeps its default of 0.
		this.attackBarConfig = new AttackBarConfig();
		JSONObject attackBarJson = json.GetObject("attackBar");
		this.attackBarConfig.velocity = attackBarJson.GetFloat("velocity");
		foreach (JSONValue slotValue in attackBarJson.GetArray("slots"))
		{
			AttackBarSlotConfig attackBarSlotConfig = new AttackBarSlotConfig();
			attackBarSlotConfig.length = slotValue.Obj.GetFloat("length");
			attackBarSlotConfig.damage = slotValue.Obj.GetInt("damage");
			JSONArray rgb = slotValue.Obj.GetArray("color");
			// Colour channels are 0–255 integers scaled to 0–1, with alpha 1. For example,
			// [255,128,0] becomes (1, 0.502, 0).
			attackBarSlotConfig.color = new Color(rgb[0].Int / 255f, rgb[1].Int / 255f, rgb[2].Int / 255f);
			this.attackBarConfig.slots.Add(attackBarSlotConfig);
		}
		this.shopSectionsOrder = new List<ShopSection>();
		foreach (JSONValue sectionValue in json.GetArray("shopSectionsOrder"))
		{
			this.shopSectionsOrder.Add((ShopSection)Enum.Parse(typeof(ShopSection), sectionValue.Str));
		}
		this.rateUsPopupBuildingsPurchased = new List<int>();
		foreach (JSONValue buildingsValue in json.GetArray("rateUsPopupBuildingsPurchased"))
		{
			this.rateUsPopupBuildingsPurchased.Add(buildingsValue.Int);
		}
		this.likeUsPopupBuildingsPurchased = new List<int>();
		foreach (JSONValue buildingsValue in json.GetArray("likeUsPopupBuildingsPurchased"))
		{
			this.likeUsPopupBuildingsPurchased.Add(buildingsValue.Int);
		}
		// Written on the shared static instance rather than on this object, after every field
		// above has been read.
		GameConfig.instance.isInitialized = true;
	}

	public static readonly string GOOGLEPLAY_IAP_KEY = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

	private static GameConfig instance;

	public List<string> islandOrder;

	public List<ZoneType> zonesOrder;

	/// <summary>
	/// This and minGoldToShowHighlightShop keep their built-in defaults; Init never sets them.
	/// </summary>
	public int minGoldToShowHighlightIslandButton = 100000;

	public int minGoldToShowHighlightShop = 100000;

	public Dictionary<string, IslandConfig> islands;

	public Dictionary<string, string> strings;

	public JSONObject onboardingJson;

	public bool isInitialized;

	public int spinsRefillInterval;

	public int spinsRefillAmount;

	public int spinsMax;

	public List<int> spinsMaxes;

	public string configHash;

	public int serverPingInterval;

	public int serverPingIntervalWhenWaitingForPingResponse;

	public int serverRetryInterval;

	public int serverConnectionTimout;

	public int serverConnectionSpinnerThreshold;

	public FBConnectReward fbConnectReward;

	public FBConnectReward newFBFriendReward;

	public FBConnectReward installFromWebReward;

	public FBConnectReward likeUsReward;

	/// <summary>
	/// Ordered as in roulettePrizes; each tile's prizeIndex matches its position here.
	/// </summary>
	public List<RouletteTileState> rouletteTiles;

	public int rouletteChargedTileGlory;

	public int rouletteChargedTileDuration;

	public List<int> chargedTileGoldPrizes;

	public int friendSpinsGiftAmount;

	public int friendSpinsGiftCooldown;

	public int timeBetweenFirstIslandCompleteAndShopButtonDisplay;

	public int islandCompleteSpinsReward;

	public Dictionary<string, StoreItemConfig> storeItems;

	public AttackBarConfig attackBarConfig;

	public float[] stealPrizeRatios;

	public List<float> stealBonusMultipliers;

	public Dictionary<string, VideoRewardConfig> videoRewardItemConfigs;

	public int spinsBeforeShowingVideoRewards;

	public List<ShopSection> shopSectionsOrder;

	public int maxIslandsOnWeb;

	public string assetBundlesVersionName;

	public List<int> rateUsPopupBuildingsPurchased;

	public List<int> likeUsPopupBuildingsPurchased;
}
