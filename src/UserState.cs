/*
 * Holds one player's profile (balances, flags, islands and social data) and fills it from server
 * JSON in InitFromJson. Each field is overwritten only when its key is present, so a partial
 * update keeps earlier values. For the local player, once GameConfig is initialized, the same call
 * also reschedules the local push notifications for spin refill and resource readiness.
 * CurrentPlayer lazily creates one shared instance, seeded with the id and token stored in
 * PlayerPrefs. Derived values such as SpinsMax, ChargedTileCount and currIslandConfig read
 * GameConfig on every access.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using UnityEngine;
using UnityEngine.Purchasing;

public class UserState
{
    public bool IsWrathStealNotificationsEnabled = true;
    public bool IsGeneralNotificationsEnabled = true;
    public List<JSONObject> inboxMessages = new List<JSONObject>();
    public JSONArray newFbFriends = new JSONArray();
    public JSONObject counters = new JSONObject();
    public JSONObject specialOffer = new JSONObject();
    public JSONObject tutorialState = new JSONObject();
    /// <summary>
    /// Looks the config up by the current island's name, so currIsland must already have been set
    /// from an "islands" array.
    /// </summary>
    public IslandConfig currIslandConfig {get {return GameConfig.Instance.islands[currIsland.islandName];}}
    private static UserState currentPlayer;
    public string stateHash;
    public string userName;
    public List<IslandState> islandHistory;
    public int gemsBalance;
    public int goldBalance;
    public int spinsBalance;
    public int spinsRefillTime;
    public int lastActiveTime;
    public int firstIslandCompleteTime;
    public bool neverShowRatePopup;
    public int RatePopupState;
    public int LikePopupState;
    public int spinCount;
    public int spinPacks;
    public bool isLoginDialogShown;
    public int buildingsPurchased;
    /// <summary>
    /// Starts at 1 with zero glory and rises by one per full step: with 250 glory points and 100
    /// per tile, the floor is 2, giving 3.
    /// </summary>
    public int ChargedTileCount {get {return Mathf.FloorToInt((float)(gloryPoints / GameConfig.Instance.rouletteChargedTileGlory)) + 1;}}
    public int stealsCompleted;
    public Dictionary<string,int> canWatchRewardedVideoTimes;
    public string userToken;
    public IslandState currIsland;
    public string userID;
    public string fbUserID;
    public List<string> fbFriendIds;
    public int gloryPoints;
    public int activeChargedTile;
    public int activeRouletteGoldTiles;
    public int activeStealMinMaxGold;
    public int activeStealBonusMultiplier;
    public int boosterLevel;
    public int shields;
    public int rank;
    public int giftsPendingAmount;
    public bool gotFreeSpins;
    public bool gotInstallFromWebReward;
    /// <summary>
    /// Remaining delay used for the last spins notification; -1 means it was cancelled. The
    /// comparison against it avoids scheduling the same delay again.
    /// </summary>
    int estimatedMaxSpinsTime;
    public Dictionary<string, object> cachedValues = new Dictionary<string, object>();
    public RouletteTileState rouletteChargedTile;
    public static UserState CurrentPlayer
    {
        get
        {
            // Created on first access; only userID and userToken come from PlayerPrefs, and every
            // other field keeps its default until InitFromJson runs.
            if (currentPlayer == null)
            {
                currentPlayer = new UserState();

                Debug.Log("User id in player prefs: "+PlayerPrefs.GetString("userID"));
                if (PlayerPrefs.HasKey("userID"))
                {
                    currentPlayer.userID = PlayerPrefs.GetString("userID");
                }
                if (PlayerPrefs.HasKey("userToken"))
                {
                    currentPlayer.userToken = PlayerPrefs.GetString("userToken");
                }
            }
            return currentPlayer;
        }
    }

    private bool isMe;
    public bool IsMe
    {
        get
        {
            return isMe;
        }
    }

    public void InitFromJson(JSONObject json, bool isMe)
    {
        // Stored before anything else because it also decides below whether notifications are
        // touched and how each IslandState is built.
        this.isMe = isMe;
        if (json.ContainsKey("id"))
        {
            userID = json.GetString("id");
        }
        if (json.ContainsKey("stateHash"))
        {
            stateHash = json.GetString("stateHash");
        }
        if (json.ContainsKey("spinPacks"))
        {
            spinPacks = json.GetInt("spinPacks");
        }
        if (json.ContainsKey("userName"))
        {
            userName = json.GetString("userName");
        }
        if (json.ContainsKey("fbUserID"))
        {
            fbUserID = json.GetString("fbUserID");
        }
        if (json.ContainsKey("goldBalance"))
        {
            goldBalance = json.GetInt("goldBalance");
        }
        if (json.ContainsKey("gemsBalance"))
        {
            gemsBalance = json.GetInt("gemsBalance");
        }
        if (json.ContainsKey("spinsBalance"))
        {
            spinsBalance = json.GetInt("spinsBalance");
        }
        if (json.ContainsKey("spinsRefillTime"))
        {
            spinsRefillTime = json.GetInt("spinsRefillTime");
        }
        if (json.ContainsKey("lastActiveTime"))
        {
            lastActiveTime = json.GetInt("lastActiveTime");
        }
        if (json.ContainsKey("firstIslandCompleteTime"))
        {
            firstIslandCompleteTime = json.GetInt("firstIslandCompleteTime");
        }
				if(json.ContainsKey("tutorialState")){
						tutorialState = json.GetObject("tutorialState");
				}
        if (json.ContainsKey("gloryPoints"))
        {
            gloryPoints = json.GetInt("gloryPoints");
        }
        if (json.ContainsKey("activeChargedTile"))
        {
            activeChargedTile = json.GetInt("activeChargedTile");
        }
        if (json.ContainsKey("activeRouletteGoldTiles"))
        {
            activeRouletteGoldTiles = json.GetInt("activeRouletteGoldTiles");
        }
        if (json.ContainsKey("activeStealMinMaxGold"))
        {
            activeStealMinMaxGold = json.GetInt("activeStealMinMaxGold");
        }
        if (json.ContainsKey("activeStealBonusMultiplier"))
        {
            activeStealBonusMultiplier = json.GetInt("activeStealBonusMultiplier");
        }
        if (json.ContainsKey("boosterLevel"))
        {
            boosterLevel = json.GetInt("boosterLevel");
        }
        if (json.ContainsKey("shields"))
        {
            shields = json.GetInt("shields");
        }
        if (json.ContainsKey("spinCount"))
        {
            spinCount = json.GetInt("spinCount");
        }
        if (json.ContainsKey("loginDialogShown"))
        {
            isLoginDialogShown = json.GetBoolean("loginDialogShown");
        }
        if (json.ContainsKey("isWrathStealNotificationsEnabled"))
        {
            IsWrathStealNotificationsEnabled = json.GetBoolean("isWrathStealNotificationsEnabled");
        }
        if (json.ContainsKey("isGeneralNotificationsEnabled"))
        {
            IsGeneralNotificationsEnabled = json.GetBoolean("isGeneralNotificationsEnabled");
        }
        if (json.ContainsKey("isNeverShowRatePopup"))
        {
            neverShowRatePopup = json.GetBoolean("isNeverShowRatePopup");
        }

        if (json.ContainsKey("ratePopupState"))
        {
            RatePopupState = json.GetInt("ratePopupState");
        }
        if (json.ContainsKey("likePopupState"))
        {
            LikePopupState = json.GetInt("likePopupState");
        }
        // The whole dictionary is replaced, so keys missing from the new object are dropped; it
        // stays null until this key first arrives.
        if (json.ContainsKey("canWatchRewardedVideoTimes"))
        {
            canWatchRewardedVideoTimes = new Dictionary<string, int>();
            foreach (KeyValuePair<string,JSONValue> pair in json.GetObject("canWatchRewardedVideoTimes"))
            {
                canWatchRewardedVideoTimes[pair.Key] = pair.Value.Int;
            }
        }
        // The counters object is replaced, but the two cached counts keep their old values when
        // their keys are absent from it.
        if (json.ContainsKey("counters"))
        {
            counters = json.GetObject("counters");
            if(counters.ContainsKey("BuildingsPurchased")){
                buildingsPurchased = counters.GetInt("BuildingsPurchased");
            }
            if(counters.ContainsKey("StealsCompleted")){
                stealsCompleted = counters.GetInt("StealsCompleted");
            }
        }
        if (json.ContainsKey("rank"))
        {
            // Kept one higher than the server value, so a rank of 0 is stored as 1.
            rank = json.GetInt("rank")+1;
        }
        if (json.ContainsKey("giftsPendingAmount"))
        {
            giftsPendingAmount = json.GetInt("giftsPendingAmount");
        }
        if (json.ContainsKey("gotFreeSpins")){
            gotFreeSpins = json.GetBoolean("gotFreeSpins");
        }
        if(json.ContainsKey("gotInstallFromWebReward")){
            gotInstallFromWebReward = json.GetBoolean("gotInstallFromWebReward");
        }
        // Spin refill notifications are computed only for the local player and only once the
        // refill settings in GameConfig are available.
        if (isMe && GameConfig.Instance.isInitialized)
        {
            
            if (spinsBalance < SpinsMax)
            {
                // The missing spins are rounded up to a whole number of refills: with a max of 50,
                // a balance of 33 and a refill amount of 5, the delta of 17 leaves remainder 2, so
                // 3 is added to make 20.
                int maxSpinsDelta = SpinsMax-spinsBalance;
                if (maxSpinsDelta % GameConfig.Instance.spinsRefillAmount > 0)
                {
                    maxSpinsDelta += GameConfig.Instance.spinsRefillAmount - (maxSpinsDelta % GameConfig.Instance.spinsRefillAmount);
                }
                // spinsRefillTime is treated as the time of the first pending refill, so one
                // interval is subtracted: 20 * 600 / 5 = 2400, minus 600, plus spinsRefillTime
                // minus the server time (say 100), gives a delay of 1900.
                int maxSpinsTime = maxSpinsDelta * GameConfig.Instance.spinsRefillInterval / GameConfig.Instance.spinsRefillAmount - GameConfig.Instance.spinsRefillInterval + spinsRefillTime - GameState.Instance.EstimatedServerTime;
                // Rescheduled only when the delay changes, so repeated updates with the same state
                // leave the pending notification alone.
                if (maxSpinsTime != estimatedMaxSpinsTime)
                {
                    estimatedMaxSpinsTime = maxSpinsTime;
                    Singleton<PushNotifications>.Instance.ScheduleNotification(PushNotifications.SPINS_REFILL_ID, "Free Spins", "Your free spins are ready, good luck!", estimatedMaxSpinsTime);
                }
            }
            else
            {
                // At or above the maximum, the notification is cancelled once; setting -1 keeps
                // later updates from cancelling it again.
                if (estimatedMaxSpinsTime != -1)
                {
                    estimatedMaxSpinsTime = -1;
                    Singleton<PushNotifications>.Instance.CancelLocalNotification(PushNotifications.SPINS_REFILL_ID);
                }
            }
            
        }
        // The inbox list is rebuilt from scratch, so messages absent from this array are gone.
        if (json.ContainsKey("inboxMessages"))
        {
            inboxMessages = new List<JSONObject>();
            foreach (JSONValue item in json.GetArray("inboxMessages"))
            {
                inboxMessages.Add(item.Obj);
            }
        }
        if (json.ContainsKey("newFbFriends"))
        {
            newFbFriends = json.GetArray("newFbFriends");
        }
        if (json.ContainsKey("specialOffer"))
        {
            specialOffer = json.GetObject("specialOffer");
            // The roulette is told about the new offer only when it already exists; otherwise only
            // the stored JSON changes.
            if (GameManager.Instance != null && GameManager.Instance.roulette != null)
            {
                GameManager.Instance.roulette.InitSpecialOffer();
            }
        }
        // -1 means no island has a pending collection, and it stays -1 when "islands" is missing.
        int maxResourceCollectionTime = -1;
        if (json.ContainsKey("islands"))
        {
            JSONArray values = json.GetArray("islands");
            islandHistory = new List<IslandState>();
            foreach(JSONValue item in values)
            {
                // Each island gets the same isMe flag as the profile.
                IslandState islandState = new IslandState(item.Obj, isMe);
                islandHistory.Add(islandState);
                // Islands with a collection time of -1 are skipped; for the others the ready time
                // is the last collection plus the island's refill duration, and the latest one
                // across all islands is kept.
                if (isMe && GameConfig.Instance.isInitialized && islandState.LastResourceCollectionTime != -1)
                {
                    int resourceCollectionTime = islandState.LastResourceCollectionTime + islandState.IslandConfig.resourceRefillDuration;
                    if(resourceCollectionTime > maxResourceCollectionTime)
                    {
                        maxResourceCollectionTime = resourceCollectionTime;
                    }
                }
            }
            // The last entry of the array is taken as the current island, so the array must not be
            // empty.
            currIsland = islandHistory[islandHistory.Count - 1];
        }
        if (isMe && GameConfig.Instance.isInitialized)
        {
            // Cancelled on every update of the own profile, whether or not "islands" was sent, and
            // scheduled again for the latest refill still to come.
            Singleton<PushNotifications>.Instance.CancelLocalNotification(PushNotifications.RESOURCE_IS_READY);
            // A new notification is scheduled only for a ready time still in the future, with the
            // delay measured from the estimated server time.
            if (maxResourceCollectionTime > GameState.Instance.EstimatedServerTime)
            {
                Singleton<PushNotifications>.Instance.ScheduleNotification(PushNotifications.RESOURCE_IS_READY, "Resources ready", "Your island's resources are ready to collect!", maxResourceCollectionTime - GameState.Instance.EstimatedServerTime);
            }
        }
        if (json.ContainsKey("fbFriendIds"))
        {
            fbFriendIds = new List<string>();
            foreach (JSONValue item in json.GetArray("fbFriendIds"))
            {
                fbFriendIds.Add(item.Str);
            }
            
        }
        // Only the last charged tile in the array is kept; an empty array clears it to null, while
        // a missing key leaves it unchanged.
        if (json.ContainsKey("rouletteChargedTiles")) 
        {
            JSONArray chargedTiles = json.GetArray("rouletteChargedTiles");
            if(chargedTiles.Length > 0){
                rouletteChargedTile = new RouletteTileState(chargedTiles[chargedTiles.Length-1].Obj);
            }else{
                rouletteChargedTile = null;
            }
        }
    }

    /// <summary>
    /// Adds up the upgrade levels of every zone type across every island in the history. It indexes
    /// UpgradeLevels directly, so each island needs an entry for every ZoneType and islandHistory
    /// must be set.
    /// </summary>
    public int TotalZoneUpgradesPurchased
    {
        get
        {
            int totalUpgradesBought = 0;
            foreach (IslandState island in islandHistory)
            {
                foreach (ZoneType zoneType in (ZoneType[])ZoneType.GetValues(typeof(ZoneType)))
                {
                    totalUpgradesBought += island.UpgradeLevels[zoneType];
                }
            }
            return totalUpgradesBought;
        }
    }

    public int SpinsMax
    {
        get
        {
            // The booster level is used as an index into the configured maxima, so it must stay
            // within that list's range.
            return GameConfig.Instance.spinsMaxes[boosterLevel];
        }
    }

    public IslandState GetIslandState(string islandName)
    {
        // Matches on the island's config name and returns null when no island in the history has
        // that name.
        return islandHistory.Find((islandState) => islandState.IslandConfig.islandName == islandName);
    }

    /// <summary>
    /// Flattens key profile values into a dictionary whose keys carry an optional prefix. A prefix
    /// of "friend" becomes "friend_", giving keys such as "friend_user_id"; "friend_" is kept as it
    /// is, and a null or empty prefix adds nothing.
    /// </summary>
    public Dictionary<string, object> ToDictionary(string prefix = null)
    {
        if(prefix == null){
            prefix = string.Empty;
        }
        if(prefix.Length > 0 && !prefix.EndsWith("_")){
            prefix += "_";
        }
        Dictionary<string, object> userValues = new Dictionary<string, object>();
        userValues[prefix+"user_id"] = userID;
        userValues[prefix+"fb_user_id"] = fbUserID;
        userValues[prefix+"user_name"] = userName;
        userValues[prefix+"gold_balance"] = goldBalance;
        userValues[prefix+"spins_balance"] = spinsBalance;
        userValues[prefix+"spin_packs"] = spinPacks;
        userValues[prefix+"is_login_dialog_shown"] = isLoginDialogShown;
        userValues[prefix+"buildings_purchased"] = buildingsPurchased;
        userValues[prefix+"glory_points"] = gloryPoints;
        userValues[prefix+"shields"] = shields;
        userValues[prefix+"rank"] = rank;
        userValues[prefix+"gifts_pending_amount"] = giftsPendingAmount;
        // The inbox count and the island fields are added only when those values exist, so callers
        // cannot rely on these keys.
        if(inboxMessages != null){
            userValues[prefix+"inbox_messages_count"] = inboxMessages.Count;
        }
        if(currIsland != null){
            userValues[prefix+"island_name"] = currIsland.islandName;
            foreach (ZoneType zoneType in (ZoneType[])ZoneType.GetValues(typeof(ZoneType)))
            {
                // Unlike TotalZoneUpgradesPurchased, zone types missing from the current island
                // are skipped rather than read.
                if (currIsland.UpgradeLevels.ContainsKey(zoneType))
                {
                    userValues[prefix+"upgrade_level_" + zoneType.ToString()] = currIsland.UpgradeLevels[zoneType];
                }
            }
        }
        return userValues;
    }

    public bool HaveSpecialOffer(){
        // The offer counts only while it has an id and its expiry is still ahead of the estimated
        // server time.
        if(!specialOffer.ContainsKey("id") || specialOffer.GetInt("expire_at") <= GameState.Instance.EstimatedServerTime)
            return false;
        // It also needs a matching store item and a purchasable product from the Purchaser; a null
        // product counts as no offer.
        if(!GameConfig.Instance.storeItems.ContainsKey(specialOffer.GetString("id")))
            return false;
        Product product = Singleton<Purchaser>.Instance.GetProduct(specialOffer.GetString("id"));
        return product != null && product.availableToPurchase;
    }
}
