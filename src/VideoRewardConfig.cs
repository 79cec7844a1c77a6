/// <summary>
/// Pairs a rewarded-video product ID with its cooldown. CacheKey adds the haveAdReward prefix, so
/// "spins" gives "haveAdReward_spins".
/// </summary>
public class VideoRewardConfig
{
	public VideoRewardConfig(string p_productID, int p_cooldown)
	{
		this.productID = p_productID;
		this.cooldown = p_cooldown;
	}

	public string CacheKey()
	{
		return string.Format("{0}_{1}", "haveAdReward", this.productID);
	}

	public const string HaveAdRewardKey = "haveAdReward";

	public const string AdRewardIDKey = "haveAdRewardID";

	public const string AdRewardTimeKey = "haveAdRewardTime";

	public string productID;

	public int cooldown;
}
