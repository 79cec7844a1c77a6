/// <summary>
/// Holds a prize type and amount; GameConfig uses it for its connect, new-friend, install-from-web
/// and like-us rewards.
/// </summary>
public class FBConnectReward
{
	public PrizeType type;

	public int amount;

	public FBConnectReward(PrizeType p_type, int p_amount)
	{
		this.type = p_type;
		this.amount = p_amount;
	}
}
