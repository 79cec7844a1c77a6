// Stand-in for the game's server (in-memory users and the effect of each endpoint); a plain stand-in, not the real server.
using System.Text.Json.Nodes;

namespace GameServer;

/// <summary>One player kept in memory: the state sent to the client plus what only the server knows.</summary>
class User
{
	public string Id;
	public string Token;
	public JsonObject State;
	public HashSet<string> UsedCoupons = new();
	public bool FbRewardGiven;
	public bool LikeRewardGiven;
	public bool FbConnected;
	public bool SendsGiftOnConnect;
	public bool Seeded;
	public Dictionary<string, int> GiftsReceived = new();
	public Dictionary<string, int> GiftsSentTimes = new();
	public Dictionary<string, string> Info = new();
	public string PendingAttack;
	public string PendingSteal;

	public int Int(string key) => (int)State[key];
	public void Add(string key, int amount) => State[key] = Int(key) + amount;
	public string Str(string key) => (string)State[key];
	public JsonArray Islands => State["islands"].AsArray();
	public JsonObject CurrIsland => Islands[Islands.Count - 1].AsObject();
}

/// <summary>The game rules as the client's use of each reply implies them.</summary>
class Game
{
	readonly JsonObject config;
	readonly JsonObject rules;
	readonly JsonObject seed;
	readonly Random random = new();
	readonly HashSet<string> receipts = new();
	readonly Func<int> now;
	readonly Dictionary<string, Func<User, Dictionary<string, string>, JsonObject, string>> handlers;
	public readonly Dictionary<string, User> Users = new();
	int guestCount;

	public Game(JsonObject seed, Func<int> now)
	{
		this.seed = seed;
		this.now = now;
		config = seed["gameConfig"].AsObject();
		rules = seed["rules"].AsObject();
		foreach (var p in seed["players"].AsArray())
		{
			var user = NewUser((string)p["userName"], (string)p["id"]);
			user.Seeded = true;
			user.State["fbUserID"] = (string)p["fbUserID"];
			user.State["gloryPoints"] = (int)p["gloryPoints"];
			user.State["goldBalance"] = (int)p["goldBalance"];
			user.State["shields"] = (int)p["shields"];
			user.State["islands"] = new JsonArray(p["islands"].AsArray().Select(i => (JsonNode)NewIsland((string)i["islandName"], i["upgradeLevels"].AsObject())).ToArray());
			user.State["inboxMessages"] = new JsonArray();
			user.SendsGiftOnConnect = (bool)p["sendsGiftOnConnect"];
		}
		handlers = new()
		{
			["initialize"] = Initialize,
			["ping"] = (u, f, d) => null,
			["set_user_name"] = SetUserName,
			["coupons/consume"] = ConsumeCoupon,
			["get_free_spins"] = (u, f, d) => OnceReward(u, d, "gotFreeSpins", rules["welcomeGiftReward"].AsObject()),
			["get_install_from_web_reward"] = (u, f, d) => OnceReward(u, d, "gotInstallFromWebReward", config["installFromWebReward"].AsObject()),
			["use_spin_pack"] = UseSpinPack,
			["purchased"] = Purchased,
			["get_video_reward"] = (u, f, d) => VideoReward(u, f.GetValueOrDefault("productID"), d),
			["get_friends_leaderboard"] = FriendsLeaderboard,
			["accept_and_send_gift"] = AcceptAndSendGift,
			["accept_all_gifts"] = AcceptAllGifts,
			["accept_new_fb_friends_gifts"] = AcceptNewFriendsGifts,
			["facebook/connect"] = FacebookConnect,
			["facebook/set_connected"] = (u, f, d) => { u.FbConnected = IsTrue(f.GetValueOrDefault("state")); return null; },
			["facebook/update_friend_ids"] = UpdateFriendIds,
			["set_referrer"] = SetReferrer,
			["mark_inbox_messages_read"] = (u, f, d) => { u.State["inboxMessages"] = new JsonArray(); return null; },
			["update_tutorial_state"] = UpdateTutorialState,
			["set_wrath_steal_notification_state"] = (u, f, d) => { u.State["isWrathStealNotificationsEnabled"] = IsTrue(f.GetValueOrDefault("state")); return null; },
			["set_general_notification_state"] = (u, f, d) => { u.State["isGeneralNotificationsEnabled"] = IsTrue(f.GetValueOrDefault("state")); return null; },
			["set_rate_popup_state"] = SetRatePopupState,
			["set_like_popup_state"] = SetLikePopupState,
			["set_special_offer_shown"] = (u, f, d) => { u.State["specialOffer"]["is_shown"] = true; return null; },
			["island/upgrade_zone"] = UpgradeZone,
			["island/move_to_next_island"] = MoveToNextIsland,
			["spin_roulette"] = SpinRoulette,
			["buy_spins"] = BuySpins,
			["claim_spins_for_gems"] = ClaimSpinsForGems,
			["targets/complete_attack"] = CompleteAttack,
			["targets/complete_steal"] = CompleteSteal,
		};
	}

	/// <summary>Answers one request: the envelope's success, reason and data. who is the user it acted on.</summary>
	public (bool success, string reason, JsonObject data) Handle(string endPoint, Dictionary<string, string> f, string minClientVersion, out string who)
	{
		who = f.GetValueOrDefault("userID") ?? "-";
		if (minClientVersion != null && IsOlder(f.GetValueOrDefault("clientVersion"), minClientVersion))
			return (false, "client_obsolete", new JsonObject());
		if (!handlers.TryGetValue(endPoint, out var handler))
			return (false, "unknown_endpoint", new JsonObject());
		var data = new JsonObject();
		User u;
		if (endPoint == "initialize" && !f.ContainsKey("userID"))
		{
			string name = f.GetValueOrDefault("userName");
			u = NewUser(string.IsNullOrWhiteSpace(name) || name == "0" ? "Player " + (++guestCount) : name, null);
			data["userToken"] = u.Token;
			who = u.Id;
		}
		else
		{
			if (!f.ContainsKey("userID") || !Users.TryGetValue(f["userID"], out u))
				return (false, "user_not_found", new JsonObject());
			// The client's debug load (--load-user-id) sends this placeholder: initialize lets it in as that user.
			if (endPoint == "initialize" && f.GetValueOrDefault("userToken") == "DEBUG_USER_TOKEN_PLACEHOLDER")
				data["userToken"] = u.Token;
			else if (f.GetValueOrDefault("userToken") != u.Token)
				return (false, "session_invalid", new JsonObject());
		}
		Refill(u);
		// A session starts active: the client's idle check counts from the initialize reply.
		if (endPoint == "initialize")
			u.State["lastActiveTime"] = now();
		string reason = handler(u, f, data);
		if (reason != null)
			return (false, reason, new JsonObject());
		if (!data.ContainsKey("userState"))
			data["userState"] = StateOf(u);
		// The reply carries the previous activity time (the client measures idle time from it).
		u.State["lastActiveTime"] = now();
		return (true, "", data);
	}

	// ---- users and state ----

	User NewUser(string userName, string id)
	{
		int t = now();
		var user = new User { Id = id ?? "user-" + Guid.NewGuid().ToString("N").Substring(0, 10), Token = Guid.NewGuid().ToString("N") };
		var s = new JsonObject
		{
			["userName"] = userName,
			["goldBalance"] = 0,
			["gemsBalance"] = 0,
			["spinsBalance"] = (int)config["spinsMaxes"][0],
			["spinsRefillTime"] = t + (int)config["spinsRefillInterval"],
			["spinPacks"] = 0,
			["shields"] = 0,
			["boosterLevel"] = 0,
			["lastActiveTime"] = t,
			["firstIslandCompleteTime"] = 0,
			["tutorialState"] = new JsonObject(),
			["gloryPoints"] = 0,
			["activeChargedTile"] = -1,
			["activeRouletteGoldTiles"] = 0,
			["activeStealMinMaxGold"] = 0,
			["activeStealBonusMultiplier"] = 0,
			["spinCount"] = 0,
			["loginDialogShown"] = false,
			["isWrathStealNotificationsEnabled"] = true,
			["isGeneralNotificationsEnabled"] = true,
			["isNeverShowRatePopup"] = false,
			["ratePopupState"] = 0,
			["likePopupState"] = 0,
			["canWatchRewardedVideoTimes"] = new JsonObject(),
			["counters"] = new JsonObject { ["BuildingsPurchased"] = 0, ["StealsCompleted"] = 0 },
			["gotFreeSpins"] = false,
			["gotInstallFromWebReward"] = false,
			["inboxMessages"] = new JsonArray(),
			["newFbFriends"] = new JsonArray(),
			["specialOffer"] = new JsonObject { ["id"] = "special_offer_1", ["expire_at"] = t + (int)rules["specialOfferDuration"], ["is_shown"] = false },
			["islands"] = new JsonArray(NewIsland((string)config["islandOrder"][0], null)),
			["fbFriendIds"] = new JsonArray(),
			["rouletteChargedTiles"] = new JsonArray(),
		};
		foreach (var kv in rules["newUser"].AsObject())
			s[kv.Key] = kv.Value.DeepClone();
		user.State = s;
		foreach (var m in seed["newPlayerInbox"].AsArray())
		{
			if (Users.TryGetValue((string)m["from"], out var from))
				AddMessage(user, from, (string)m["messageType"], m["goldStolen"] == null ? 0 : (int)m["goldStolen"]);
		}
		Users[user.Id] = user;
		return user;
	}

	JsonObject NewIsland(string islandName, JsonObject levels)
	{
		var upgradeLevels = new JsonObject();
		foreach (var zone in config["zonesOrder"].AsArray())
			upgradeLevels[(string)zone] = levels?[(string)zone] == null ? 0 : (int)levels[(string)zone];
		return new JsonObject { ["islandName"] = islandName, ["upgradeLevels"] = upgradeLevels, ["lastResourceCollectionTime"] = -1 };
	}

	void AddMessage(User to, User from, string messageType, int goldStolen)
	{
		var message = new JsonObject
		{
			["messageType"] = messageType,
			["userID"] = from.Id,
			["userName"] = from.Str("userName"),
			["fbUserID"] = from.State["fbUserID"] == null ? "" : from.Str("fbUserID"),
			["currIsland"] = (string)from.CurrIsland["islandName"],
			["time"] = now(),
		};
		if (messageType == "stealMessage")
			message["goldStolen"] = goldStolen;
		to.State["inboxMessages"].AsArray().Add(message);
	}

	List<User> Ranking() => Users.Values.OrderByDescending(x => x.Int("gloryPoints")).ThenBy(x => x.Id, StringComparer.Ordinal).ToList();

	/// <summary>The whole state of a player as UserState.InitFromJson reads it.</summary>
	public JsonObject StateOf(User u)
	{
		var s = u.State.DeepClone().AsObject();
		s["id"] = u.Id;
		s["stateHash"] = u.State.ToJsonString().GetHashCode().ToString("x8");
		s["rank"] = Ranking().IndexOf(u);
		s["giftsPendingAmount"] = u.GiftsReceived.Count;
		return s;
	}

	/// <summary>What other players see of a player (leaderboard rows, attack and steal targets).</summary>
	JsonObject PublicStateOf(User u)
	{
		var s = new JsonObject
		{
			["id"] = u.Id,
			["userName"] = u.Str("userName"),
			["fbUserID"] = u.State["fbUserID"] == null ? "" : u.Str("fbUserID"),
			["gloryPoints"] = u.Int("gloryPoints"),
			["goldBalance"] = u.Int("goldBalance"),
			["shields"] = u.Int("shields"),
			["rank"] = Ranking().IndexOf(u),
			["islands"] = u.State["islands"].DeepClone(),
		};
		return s;
	}

	int SpinsMax(User u)
	{
		var maxes = config["spinsMaxes"].AsArray();
		return (int)maxes[Math.Min(u.Int("boosterLevel"), maxes.Count - 1)];
	}

	/// <summary>Adds the spins refilled since spinsRefillTime, up to the maximum.</summary>
	void Refill(User u)
	{
		int interval = (int)config["spinsRefillInterval"], amount = (int)config["spinsRefillAmount"], max = SpinsMax(u), t = now();
		int spins = u.Int("spinsBalance"), refillTime = u.Int("spinsRefillTime");
		while (spins < max && refillTime <= t)
		{
			spins = Math.Min(max, spins + amount);
			refillTime += interval;
		}
		if (spins >= max)
			refillTime = t + interval;
		if (spins > u.Int("spinsBalance"))
			u.State["spinsBalance"] = spins;
		u.State["spinsRefillTime"] = refillTime;
	}

	/// <summary>Credits a prize or product ("productType" strings of PrizeType / ProductType).</summary>
	void Grant(User u, string productType, int amount)
	{
		switch (productType)
		{
		case "Spins": u.Add("spinsBalance", amount); break;
		case "Gold": u.Add("goldBalance", amount); break;
		case "Shield": u.State["shields"] = Math.Min((int)rules["maxShields"], u.Int("shields") + amount); break;
		case "SpinsPack": u.Add("spinPacks", amount); break;
		case "Upgrades":
			for (int i = 0; i < amount; i++)
			{
				var zone = config["zonesOrder"].AsArray().Select(z => (string)z).FirstOrDefault(z => Level(u, z) < Prices(u, z).Count);
				if (zone == null)
					break;
				Upgrade(u, zone);
			}
			break;
		}
	}

	static void Prize(JsonObject data, string productType, int amount)
	{
		data["productType"] = productType;
		data["productAmount"] = amount;
	}

	static bool IsTrue(string value) => value != null && (value.Equals("true", StringComparison.OrdinalIgnoreCase) || value == "1");

	static bool IsOlder(string version, string minimum)
	{
		if (!Version.TryParse(version ?? "", out var v) || !Version.TryParse(minimum, out var m))
			return true;
		return v < m;
	}

	// ---- endpoints ----

	string Initialize(User u, Dictionary<string, string> f, JsonObject data)
	{
		foreach (var key in new[] { "pushNotificationsToken", "deviceID", "advertisingID", "platform" })
		{
			if (f.ContainsKey(key))
				u.Info[key] = f[key];
		}
		if (f.TryGetValue("lostVideoRewardID", out var lostID))
		{
			var reward = new JsonObject();
			if (VideoReward(u, lostID, reward) == null)
				data["rewarded_extra_data"] = reward;
		}
		if (IsTrue(f.GetValueOrDefault("isStealInProgress")) && u.PendingSteal != null)
		{
			data["restoreStealData"] = new JsonObject
			{
				["target"] = PublicStateOf(Users[u.PendingSteal]),
				["stealMinMaxGold"] = u.Int("activeStealMinMaxGold"),
				["stealBonusMultiplier"] = u.Int("activeStealBonusMultiplier"),
			};
		}
		if (IsTrue(f.GetValueOrDefault("isAttackInProgress")) && u.PendingAttack != null)
			data["restoreAttackData"] = new JsonObject { ["target"] = PublicStateOf(Users[u.PendingAttack]) };
		data["gameConfig"] = config.DeepClone();
		return null;
	}

	string SetUserName(User u, Dictionary<string, string> f, JsonObject data)
	{
		string name = f.GetValueOrDefault("userName")?.Trim();
		if (string.IsNullOrEmpty(name))
			return "invalid_user_name";
		u.State["userName"] = name;
		u.State["loginDialogShown"] = true;
		return null;
	}

	string ConsumeCoupon(User u, Dictionary<string, string> f, JsonObject data)
	{
		string code = (f.GetValueOrDefault("code") ?? "").Trim().ToUpperInvariant();
		var coupon = seed["coupons"][code];
		if (coupon == null)
			return "coupon_not_found";
		if (!u.UsedCoupons.Add(code))
			return "coupon_already_used";
		Grant(u, (string)coupon["productType"], (int)coupon["amount"]);
		Prize(data, (string)coupon["productType"], (int)coupon["amount"]);
		return null;
	}

	string OnceReward(User u, JsonObject data, string flag, JsonObject reward)
	{
		if ((bool)u.State[flag])
			return "reward_already_received";
		u.State[flag] = true;
		Grant(u, (string)reward["productType"], (int)reward["amount"]);
		Prize(data, (string)reward["productType"], (int)reward["amount"]);
		return null;
	}

	string UseSpinPack(User u, Dictionary<string, string> f, JsonObject data)
	{
		if (u.Int("spinPacks") < 1)
			return "not_enough_spin_packs";
		u.Add("spinPacks", -1);
		Grant(u, "Spins", SpinsMax(u));
		Prize(data, "Spins", SpinsMax(u));
		return null;
	}

	JsonObject StoreItem(string id, string section) => id == null ? null : config[section]?[id]?.AsObject();

	string Purchased(User u, Dictionary<string, string> f, JsonObject data)
	{
		string id = f.GetValueOrDefault("productID");
		var item = StoreItem(id, "spinsStoreItems") ?? StoreItem(id, "specialOfferStoreItems");
		if (item == null)
			return "unknown_product";
		// A receipt already credited (a purchase handed again by the store) is answered without crediting twice.
		bool credit = receipts.Add(f.GetValueOrDefault("receipt") ?? Guid.NewGuid().ToString());
		string productType = (string)item["productType"];
		if (productType == "Upgrades")
		{
			var items = config["combos"][(string)item["comboId"]]["items"].AsArray();
			if (credit)
			{
				foreach (var entry in items)
					Grant(u, (string)entry["productType"], entry["amount"] == null ? 0 : (int)entry["amount"]);
				u.State["specialOffer"]["expire_at"] = now();
				u.State["specialOffer"]["purchased"] = true;
			}
			data["reward"] = new JsonObject { ["comboId"] = (string)item["comboId"], ["items"] = items.DeepClone() };
			Prize(data, productType, 1);
		}
		else
		{
			int amount = item["amount"] == null ? 0 : (int)item["amount"];
			if (credit)
				Grant(u, productType, amount);
			Prize(data, productType, amount);
		}
		return null;
	}

	string VideoReward(User u, string productID, JsonObject data)
	{
		var item = config["videoRewardsItems"].AsObject().Select(kv => kv.Value).FirstOrDefault(v => (string)v["productId"] == productID);
		if (item == null)
			return "unknown_product";
		var times = u.State["canWatchRewardedVideoTimes"].AsObject();
		if (times[productID] != null && (int)times[productID] > now())
			return "video_reward_on_cooldown";
		times[productID] = now() + (int)item["cooldown"];
		Grant(u, (string)item["productType"], (int)item["amount"]);
		Prize(data, (string)item["productType"], (int)item["amount"]);
		return null;
	}

	IEnumerable<User> Friends(User u)
	{
		var ids = u.State["fbFriendIds"].AsArray().Select(x => (string)x).ToHashSet();
		return Users.Values.Where(x => x.State["fbUserID"] != null && ids.Contains(x.Str("fbUserID")));
	}

	string FriendsLeaderboard(User u, Dictionary<string, string> f, JsonObject data)
	{
		var ranking = Ranking();
		var friends = Friends(u).Append(u).Distinct().OrderBy(x => ranking.IndexOf(x));
		var global = ranking.Take(100).ToList();
		if (!global.Contains(u))
			global.Add(u);
		data["friends"] = new JsonArray(friends.Select(x => (JsonNode)PublicStateOf(x)).ToArray());
		data["global"] = new JsonArray(global.Select(x => (JsonNode)PublicStateOf(x)).ToArray());
		data["selfRankingPosition"] = ranking.IndexOf(u) + 1;
		var sentTimes = new JsonObject();
		foreach (var kv in u.GiftsSentTimes)
			sentTimes[kv.Key] = kv.Value;
		data["friendGiftsSentTimes"] = sentTimes;
		// A gift still waiting on the friend's side (seeded players never play, so never accept).
		data["friendGiftsSentPending"] = new JsonArray(u.GiftsSentTimes.Keys.Where(id => !Users[id].Seeded && Users[id].GiftsReceived.ContainsKey(u.Id)).Select(id => (JsonNode)id).ToArray());
		var receivePending = new JsonObject();
		foreach (var kv in u.GiftsReceived)
			receivePending[kv.Key] = kv.Value;
		data["friendGiftsReceivePending"] = receivePending;
		return null;
	}

	string AcceptAndSendGift(User u, Dictionary<string, string> f, JsonObject data)
	{
		string friendID = f.GetValueOrDefault("friendID");
		if (friendID == null || friendID == u.Id || !Users.TryGetValue(friendID, out var friend))
			return "invalid_target";
		int amount = 0;
		if (u.GiftsReceived.Remove(friendID))
		{
			amount = (int)config["friendSpinsGiftAmount"];
			Grant(u, "Spins", amount);
		}
		bool sent = false;
		if (!u.GiftsSentTimes.TryGetValue(friendID, out int last) || now() > last + (int)config["friendSpinsGiftCooldown"])
		{
			u.GiftsSentTimes[friendID] = now();
			friend.GiftsReceived[u.Id] = now();
			sent = true;
		}
		Prize(data, "Spins", amount);
		data["giftSent"] = sent;
		return null;
	}

	string AcceptAllGifts(User u, Dictionary<string, string> f, JsonObject data)
	{
		int amount = u.GiftsReceived.Count * (int)config["friendSpinsGiftAmount"];
		u.GiftsReceived.Clear();
		Grant(u, "Spins", amount);
		Prize(data, "Spins", amount);
		return null;
	}

	string AcceptNewFriendsGifts(User u, Dictionary<string, string> f, JsonObject data)
	{
		int count = u.State["newFbFriends"].AsArray().Count;
		if (count == 0)
			return "no_new_friends";
		var reward = config["newFBFriendReward"];
		Grant(u, (string)reward["productType"], count * (int)reward["amount"]);
		Prize(data, (string)reward["productType"], count * (int)reward["amount"]);
		u.State["newFbFriends"] = new JsonArray();
		return null;
	}

	/// <summary>The Facebook stand-in's token "FBTOKEN-x" belongs to Facebook id "fb-x".</summary>
	static string FacebookIdOf(string token) => token != null && token.StartsWith("FBTOKEN-") && token.Length > 8 ? "fb-" + token.Substring(8) : null;

	/// <summary>Adds the seeded Facebook friends that play; the ones new to this player become newFbFriends (and may send a gift).</summary>
	void FindFriends(User u)
	{
		var known = u.State["fbFriendIds"].AsArray().Select(x => (string)x).ToHashSet();
		foreach (var fbId in seed["facebookFriends"].AsArray().Select(x => (string)x))
		{
			var friend = Users.Values.FirstOrDefault(x => x != u && x.State["fbUserID"] != null && x.Str("fbUserID") == fbId);
			if (friend == null || !known.Add(fbId))
				continue;
			u.State["fbFriendIds"].AsArray().Add(fbId);
			u.State["newFbFriends"].AsArray().Add(new JsonObject
			{
				["id"] = friend.Id,
				["userName"] = friend.Str("userName"),
				["fbUserID"] = fbId,
				["currIsland"] = (string)friend.CurrIsland["islandName"],
			});
			if (friend.SendsGiftOnConnect)
			{
				friend.GiftsSentTimes[u.Id] = now();
				u.GiftsReceived[friend.Id] = now();
			}
		}
	}

	string FacebookConnect(User u, Dictionary<string, string> f, JsonObject data)
	{
		string fbId = FacebookIdOf(f.GetValueOrDefault("fbAccessToken"));
		if (fbId == null)
			return "invalid_fb_token";
		var owner = Users.Values.FirstOrDefault(x => x != u && x.State["fbUserID"] != null && x.Str("fbUserID") == fbId);
		if (owner != null)
		{
			// This device now plays as the user who owns that Facebook id.
			owner.FbConnected = true;
			owner.Seeded = false;
			data["fbConnectAction"] = "reassigned_to_existing_user";
			data["userToken"] = owner.Token;
			data["userState"] = StateOf(owner);
			return null;
		}
		u.State["fbUserID"] = fbId;
		u.FbConnected = true;
		data["fbConnectAction"] = "connected";
		FindFriends(u);
		data["isRewardGiven"] = !u.FbRewardGiven;
		if (!u.FbRewardGiven)
		{
			u.FbRewardGiven = true;
			var reward = config["fbConnectReward"];
			Grant(u, (string)reward["productType"], (int)reward["amount"]);
			Prize(data, (string)reward["productType"], (int)reward["amount"]);
		}
		return null;
	}

	string UpdateFriendIds(User u, Dictionary<string, string> f, JsonObject data)
	{
		string fbId = FacebookIdOf(f.GetValueOrDefault("fbAccessToken"));
		if (fbId == null || u.State["fbUserID"] == null || u.Str("fbUserID") != fbId)
			return "invalid_fb_token";
		FindFriends(u);
		return null;
	}

	string SetReferrer(User u, Dictionary<string, string> f, JsonObject data)
	{
		foreach (var kv in f.Where(kv => kv.Key.StartsWith("referrer[") && kv.Key.EndsWith("]")))
			u.Info["referrer." + kv.Key.Substring(9, kv.Key.Length - 10)] = kv.Value;
		return null;
	}

	string UpdateTutorialState(User u, Dictionary<string, string> f, JsonObject data)
	{
		string name = f.GetValueOrDefault("stateName"), value = f.GetValueOrDefault("value");
		if (string.IsNullOrEmpty(name) || value == null)
			return "invalid_tutorial_state";
		var tutorial = u.State["tutorialState"].AsObject();
		if (bool.TryParse(value, out bool b))
			tutorial[name] = b;
		else if (int.TryParse(value, out int i))
			tutorial[name] = i;
		else
			tutorial[name] = value;
		return null;
	}

	string SetRatePopupState(User u, Dictionary<string, string> f, JsonObject data)
	{
		if (!int.TryParse(f.GetValueOrDefault("state"), out int state))
			return "invalid_state";
		u.State["ratePopupState"] = state;
		if (state == -1)
			u.State["isNeverShowRatePopup"] = true;
		return null;
	}

	string SetLikePopupState(User u, Dictionary<string, string> f, JsonObject data)
	{
		if (!int.TryParse(f.GetValueOrDefault("state"), out int state))
			return "invalid_state";
		u.State["likePopupState"] = state;
		bool reward = state == -1 && !u.LikeRewardGiven;
		data["gotReward"] = reward;
		if (reward)
		{
			u.LikeRewardGiven = true;
			var like = config["likeUsReward"];
			Grant(u, (string)like["productType"], (int)like["amount"]);
			Prize(data, (string)like["productType"], (int)like["amount"]);
		}
		return null;
	}

	List<int> Prices(User u, string zone) => config["islandPrices"][(string)u.CurrIsland["islandName"]][zone].AsArray().Select(x => (int)x).ToList();

	int Level(User u, string zone) => (int)u.CurrIsland["upgradeLevels"][zone];

	void Upgrade(User u, string zone)
	{
		u.CurrIsland["upgradeLevels"][zone] = Level(u, zone) + 1;
		u.State["counters"]["BuildingsPurchased"] = (int)u.State["counters"]["BuildingsPurchased"] + 1;
		u.Add("gloryPoints", (int)rules["gloryPerUpgrade"]);
	}

	string UpgradeZone(User u, Dictionary<string, string> f, JsonObject data)
	{
		string zone = f.GetValueOrDefault("zone");
		if (zone == null || u.CurrIsland["upgradeLevels"][zone] == null)
			return "invalid_zone";
		var prices = Prices(u, zone);
		int level = Level(u, zone);
		if (level >= prices.Count)
			return "zone_maxed_out";
		if (u.Int("goldBalance") < prices[level])
			return "not_enough_gold";
		u.Add("goldBalance", -prices[level]);
		Upgrade(u, zone);
		data["zone"] = zone;
		data["level"] = level + 1;
		return null;
	}

	string MoveToNextIsland(User u, Dictionary<string, string> f, JsonObject data)
	{
		var order = config["islandOrder"].AsArray().Select(x => (string)x).ToList();
		int index = order.IndexOf((string)u.CurrIsland["islandName"]);
		if (config["zonesOrder"].AsArray().Any(z => Level(u, (string)z) < Prices(u, (string)z).Count))
			return "island_incomplete";
		if (index == order.Count - 1)
			return "last_island_completed";
		u.Islands.Add(NewIsland(order[index + 1], null));
		if (u.Int("firstIslandCompleteTime") == 0)
			u.State["firstIslandCompleteTime"] = now();
		int spinPacks = (int)config["islandCompleteSpinsReward"];
		Grant(u, "SpinsPack", spinPacks);
		data["reward"] = new JsonObject { ["spinPacks"] = spinPacks };
		return null;
	}

	/// <summary>Keeps one charged Gold tile live; its prize grows with glory.</summary>
	void ChargeTile(User u)
	{
		var charged = u.State["rouletteChargedTiles"].AsArray();
		if (charged.Count > 0 && (int)charged[charged.Count - 1]["expireTime"] > now())
			return;
		var tiles = config["roulettePrizes"].AsArray();
		var goldTiles = Enumerable.Range(0, tiles.Count).Where(i => (string)tiles[i]["type"] == "Gold").ToList();
		if (goldTiles.Count == 0)
			return;
		var prizes = config["rouletteChargedTileGoldPrizes"].AsArray();
		int index = goldTiles[random.Next(goldTiles.Count)];
		int step = Math.Min(u.Int("gloryPoints") / (int)config["rouletteChargedTileGlory"], prizes.Count - 1);
		u.State["activeChargedTile"] = index;
		u.State["rouletteChargedTiles"] = new JsonArray(new JsonObject
		{
			["type"] = "Gold",
			["amount"] = (int)prizes[step],
			["prizeIndex"] = index,
			["expireTime"] = now() + (int)config["rouletteChargedTileDuration"],
		});
	}

	User PickTarget(User u)
	{
		var candidates = Users.Values.Where(x => x != u).ToList();
		return candidates.Count == 0 ? null : candidates[random.Next(candidates.Count)];
	}

	string SpinRoulette(User u, Dictionary<string, string> f, JsonObject data)
	{
		if (u.Int("spinsBalance") < 1)
			return "not_enough_spins";
		ChargeTile(u);
		u.Add("spinsBalance", -1);
		u.Add("spinCount", 1);
		var tiles = config["roulettePrizes"].AsArray();
		int index = random.Next(tiles.Count);
		string type = (string)tiles[index]["type"];
		int amount = (int)tiles[index]["amount"];
		switch (type)
		{
		case "Attack":
		case "Steal":
			var target = PickTarget(u);
			if (target == null)
				return "invalid_target";
			data["target"] = PublicStateOf(target);
			if (type == "Attack")
			{
				u.PendingAttack = target.Id;
			}
			else
			{
				u.PendingSteal = target.Id;
				u.State["activeStealMinMaxGold"] = Math.Max((int)rules["stealMinGold"], target.Int("goldBalance") / 10);
				u.State["activeStealBonusMultiplier"] = random.Next(config["stealBonusMultipliers"].AsArray().Count);
			}
			break;
		default:
			if (type == "Gold" && index == u.Int("activeChargedTile"))
			{
				amount = (int)u.State["rouletteChargedTiles"][0]["amount"];
				u.State["activeChargedTile"] = -1;
				u.State["rouletteChargedTiles"] = new JsonArray();
			}
			Grant(u, type, amount);
			break;
		}
		data["prizeIndex"] = index;
		data["prize"] = new JsonObject { ["type"] = type, ["amount"] = amount };
		return null;
	}

	string BuySpins(User u, Dictionary<string, string> f, JsonObject data)
	{
		var item = StoreItem(f.GetValueOrDefault("spinsPackID"), "spinsStoreItems");
		if (item == null || item["gemsPrice"] == null)
			return "unknown_product";
		if (u.Int("gemsBalance") < (int)item["gemsPrice"])
			return "not_enough_gems";
		u.Add("gemsBalance", -(int)item["gemsPrice"]);
		Grant(u, (string)item["productType"], (int)item["amount"]);
		Prize(data, (string)item["productType"], (int)item["amount"]);
		return null;
	}

	string ClaimSpinsForGems(User u, Dictionary<string, string> f, JsonObject data)
	{
		int gems = u.Int("gemsBalance");
		if (gems < 1)
			return "not_enough_gems";
		u.State["gemsBalance"] = 0;
		Grant(u, "Spins", gems * (int)rules["spinsPerGem"]);
		Prize(data, "Spins", gems * (int)rules["spinsPerGem"]);
		return null;
	}

	string CompleteAttack(User u, Dictionary<string, string> f, JsonObject data)
	{
		if (u.PendingAttack == null || !Users.TryGetValue(u.PendingAttack, out var target))
			return "invalid_target";
		string zone = f.GetValueOrDefault("zoneName");
		var levels = target.CurrIsland["upgradeLevels"].AsObject();
		if (zone == null || levels[zone] == null)
			return "invalid_zone";
		bool blocked = target.Int("shields") > 0;
		if (blocked)
		{
			target.Add("shields", -1);
			AddMessage(target, u, "shieldMessage", 0);
		}
		else
		{
			levels[zone] = Math.Max(0, (int)levels[zone] - 1);
			AddMessage(target, u, "attackMessage", 0);
		}
		int gold = (int)rules[blocked ? "attackBlockedGold" : "attackGold"];
		u.Add("goldBalance", gold);
		u.PendingAttack = null;
		data["attackResult"] = new JsonObject { ["blocked"] = blocked, ["goldWon"] = gold, ["zone"] = zone, ["targetID"] = target.Id };
		Prize(data, "Gold", gold);
		return null;
	}

	string CompleteSteal(User u, Dictionary<string, string> f, JsonObject data)
	{
		if (u.PendingSteal == null || !Users.TryGetValue(u.PendingSteal, out var target))
			return "invalid_target";
		if (!int.TryParse(f.GetValueOrDefault("attackResult"), out int result))
			return "invalid_attack_result";
		var ratios = config["stealPrizeRatios"].AsArray();
		var multipliers = config["stealBonusMultipliers"].AsArray();
		double ratio = (double)ratios[Math.Clamp(result, 0, ratios.Count - 1)];
		double multiplier = (double)multipliers[Math.Clamp(u.Int("activeStealBonusMultiplier"), 0, multipliers.Count - 1)];
		int gold = (int)Math.Round(u.Int("activeStealMinMaxGold") * ratio * multiplier);
		target.Add("goldBalance", -Math.Min(gold, target.Int("goldBalance")));
		u.Add("goldBalance", gold);
		u.State["counters"]["StealsCompleted"] = (int)u.State["counters"]["StealsCompleted"] + 1;
		u.State["activeStealMinMaxGold"] = 0;
		u.State["activeStealBonusMultiplier"] = 0;
		u.PendingSteal = null;
		AddMessage(target, u, "stealMessage", gold);
		data["goldStolen"] = gold;
		Prize(data, "Gold", gold);
		return null;
	}
}
