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
		this.spinsMaxes = new List<int>();
		JSONArray array = json.GetArray("spinsMaxes");
		foreach (JSONValue jsonvalue in array)
		{
			this.spinsMaxes.Add(jsonvalue.Int);
		}
		this.serverPingInterval = json.GetInt("serverPingInterval");
		this.serverPingIntervalWhenWaitingForPingResponse = json.GetInt("serverPingIntervalWhenWaitingForPingResponse");
		this.serverRetryInterval = json.GetInt("serverRetryInterval");
		this.serverConnectionTimout = json.GetInt("serverConnectionTimout");
		this.serverConnectionSpinnerThreshold = json.GetInt("serverConnectionSpinnerThreshold");
		this.rouletteChargedTileGlory = json.GetInt("rouletteChargedTileGlory");
		this.rouletteChargedTileDuration = json.GetInt("rouletteChargedTileDuration");
		JSONArray array2 = json.GetArray("stealPrizeRatios");
		this.stealPrizeRatios = new float[]
		{
			(float)array2[0].Number,
			(float)array2[1].Number,
			(float)array2[2].Number
		};
		this.stealBonusMultipliers = new List<float>();
		JSONArray array3 = json.GetArray("stealBonusMultipliers");
		foreach (JSONValue jsonvalue2 in array3)
		{
			this.stealBonusMultipliers.Add((float)jsonvalue2.Number);
		}
		this.chargedTileGoldPrizes = new List<int>();
		JSONArray array4 = json.GetArray("rouletteChargedTileGoldPrizes");
		foreach (JSONValue jsonvalue3 in array4)
		{
			this.chargedTileGoldPrizes.Add(jsonvalue3.Int);
		}
		this.friendSpinsGiftAmount = json.GetInt("friendSpinsGiftAmount");
		JSONObject @object = json.GetObject("fbConnectReward");
		this.fbConnectReward = new FBConnectReward((PrizeType)Enum.Parse(typeof(PrizeType), @object.GetString("productType")), @object.GetInt("amount"));
		JSONObject object2 = json.GetObject("newFBFriendReward");
		this.newFBFriendReward = new FBConnectReward((PrizeType)Enum.Parse(typeof(PrizeType), object2.GetString("productType")), object2.GetInt("amount"));
		JSONObject object3 = json.GetObject("installFromWebReward");
		this.installFromWebReward = new FBConnectReward((PrizeType)Enum.Parse(typeof(PrizeType), object3.GetString("productType")), object3.GetInt("amount"));
		JSONObject object4 = json.GetObject("likeUsReward");
		this.likeUsReward = new FBConnectReward((PrizeType)Enum.Parse(typeof(PrizeType), object4.GetString("productType")), object4.GetInt("amount"));
		this.rouletteTiles = new List<RouletteTileState>();
		JSONArray array5 = json.GetArray("roulettePrizes");
		foreach (JSONValue jsonvalue4 in array5)
		{
			RouletteTileState rouletteTileState = new RouletteTileState(jsonvalue4.Obj);
			rouletteTileState.prizeIndex = this.rouletteTiles.Count;
			this.rouletteTiles.Add(rouletteTileState);
		}
		this.friendSpinsGiftCooldown = json.GetInt("friendSpinsGiftCooldown");
		this.timeBetweenFirstIslandCompleteAndShopButtonDisplay = json.GetInt("timeBetweenFirstIslandCompleteAndShopButtonDisplay");
		this.islandCompleteSpinsReward = json.GetInt("islandCompleteSpinsReward");
		this.storeItems = new Dictionary<string, StoreItemConfig>();
		foreach (string key in new string[]
		{
			"spinsStoreItems",
			"specialOfferStoreItems"
		})
		{
			if (json.ContainsKey(key))
			{
				JSONObject jsonobject = json.GetObject(key);
				foreach (KeyValuePair<string, JSONValue> keyValuePair in jsonobject)
				{
					JSONObject obj = keyValuePair.Value.Obj;
					StoreItemConfig storeItemConfig = new StoreItemConfig();
					storeItemConfig.productId = obj.GetString("productId");
					storeItemConfig.productType = (ProductType)Enum.Parse(typeof(ProductType), obj.GetString("productType"));
					storeItemConfig.title = obj.GetString("title");
					if (obj.ContainsKey("backgroundIconName"))
					{
						storeItemConfig.backgroundIconName = obj.GetString("backgroundIconName");
					}
					if (obj.ContainsKey("iconName"))
					{
						storeItemConfig.iconName = obj.GetString("iconName");
					}
					storeItemConfig.priceUSD = 0f;
					if (obj.ContainsKey("price"))
					{
						storeItemConfig.priceUSD = obj.GetFloat("price");
					}
					storeItemConfig.amount = 0;
					if (obj.ContainsKey("amount"))
					{
						storeItemConfig.amount = obj.GetInt("amount");
					}
					if (obj.ContainsKey("badgeText"))
					{
						storeItemConfig.badgeText = obj.GetString("badgeText");
					}
					if (obj.ContainsKey("comboId") && json.ContainsKey("combos") && json.GetObject("combos").ContainsKey(obj.GetString("comboId")))
					{
						storeItemConfig.items = new List<StoreItemConfig>();
						foreach (JSONValue jsonvalue5 in json.GetObject("combos").GetObject(obj.GetString("comboId")).GetArray("items"))
						{
							JSONObject obj2 = jsonvalue5.Obj;
							StoreItemConfig storeItemConfig2 = new StoreItemConfig();
							storeItemConfig2.productType = (ProductType)Enum.Parse(typeof(ProductType), obj2.GetString("productType"));
							if (obj2.ContainsKey("iconName"))
							{
								storeItemConfig2.iconName = obj2.GetString("iconName");
							}
							storeItemConfig2.amount = 0;
							if (obj2.ContainsKey("amount"))
							{
								storeItemConfig2.amount = obj2.GetInt("amount");
							}
							storeItemConfig.items.Add(storeItemConfig2);
						}
					}
					this.storeItems[storeItemConfig.productId] = storeItemConfig;
				}
			}
		}
		this.videoRewardItemConfigs = new Dictionary<string, VideoRewardConfig>();
		foreach (KeyValuePair<string, JSONValue> keyValuePair2 in json.GetObject("videoRewardsItems"))
		{
			JSONObject obj3 = keyValuePair2.Value.Obj;
			this.videoRewardItemConfigs.Add(obj3.GetString("productId"), new VideoRewardConfig(obj3.GetString("productId"), obj3.GetInt("cooldown")));
		}
		this.spinsBeforeShowingVideoRewards = json.GetInt("spinsBeforeShowingVideoRewards");
		this.maxIslandsOnWeb = json.GetInt("maxIslandsOnWeb");
		this.assetBundlesVersionName = json.GetString("assetBundlesVersionName");
		this.islandOrder = new List<string>();
		JSONArray array6 = json.GetArray("islandOrder");
		foreach (JSONValue jsonvalue6 in array6)
		{
			this.islandOrder.Add(jsonvalue6.Str);
		}
		this.zonesOrder = new List<ZoneType>();
		JSONArray array7 = json.GetArray("zonesOrder");
		foreach (JSONValue jsonvalue7 in array7)
		{
			this.zonesOrder.Add((ZoneType)Enum.Parse(typeof(ZoneType), jsonvalue7.Str));
		}
		JSONObject object5 = json.GetObject("islandDisplayNames");
		JSONObject object6 = json.GetObject("islandPrices");
		JSONArray array8 = json.GetArray("islandResourceGeneration");
		this.islands = new Dictionary<string, IslandConfig>();
		int num = 0;
		foreach (string text in this.islandOrder)
		{
			string displayName = object5.GetString(text);
			JSONObject islandPrices = object6.GetObject(text);
			this.islands[text] = new IslandConfig(text, displayName, islandPrices, array8[num].Obj);
			num++;
		}
		this.onboardingJson = json.GetObject("onboarding");
		this.attackBarConfig = new AttackBarConfig();
		JSONObject object7 = json.GetObject("attackBar");
		this.attackBarConfig.velocity = object7.GetFloat("velocity");
		foreach (JSONValue jsonvalue8 in object7.GetArray("slots"))
		{
			AttackBarSlotConfig attackBarSlotConfig = new AttackBarSlotConfig();
			attackBarSlotConfig.length = jsonvalue8.Obj.GetFloat("length");
			attackBarSlotConfig.damage = jsonvalue8.Obj.GetInt("damage");
			JSONArray array9 = jsonvalue8.Obj.GetArray("color");
			attackBarSlotConfig.color = new Color((float)array9[0].Int / 255f, (float)array9[1].Int / 255f, (float)array9[2].Int / 255f);
			this.attackBarConfig.slots.Add(attackBarSlotConfig);
		}
		this.shopSectionsOrder = new List<ShopSection>();
		JSONArray array10 = json.GetArray("shopSectionsOrder");
		foreach (JSONValue jsonvalue9 in array10)
		{
			this.shopSectionsOrder.Add((ShopSection)Enum.Parse(typeof(ShopSection), jsonvalue9.Str));
		}
		this.rateUsPopupBuildingsPurchased = new List<int>();
		JSONArray array11 = json.GetArray("rateUsPopupBuildingsPurchased");
		foreach (JSONValue jsonvalue10 in array11)
		{
			this.rateUsPopupBuildingsPurchased.Add(jsonvalue10.Int);
		}
		this.likeUsPopupBuildingsPurchased = new List<int>();
		JSONArray array12 = json.GetArray("likeUsPopupBuildingsPurchased");
		foreach (JSONValue jsonvalue11 in array12)
		{
			this.likeUsPopupBuildingsPurchased.Add(jsonvalue11.Int);
		}
		GameConfig.instance.isInitialized = true;
	}

	public static readonly string GOOGLEPLAY_IAP_KEY = "YOUR_GOOGLE_PLAY_LICENSE_KEY";

	private static GameConfig instance;

	public List<string> islandOrder;

	public List<ZoneType> zonesOrder;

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
