/// <summary>
/// Prize kinds; the names are the server's "productType" strings of prizes and rewards.
/// </summary>
public enum PrizeType
{
	Spins,
	Gold,
	Shield,
	SpinsPack
}
