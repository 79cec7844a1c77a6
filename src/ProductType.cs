/// <summary>
/// Store product kinds; the names are the server's "productType" strings of store items and
/// purchase replies.
/// </summary>
public enum ProductType
{
	Spins,
	Gold,
	SpinsPack,
	Upgrades
}
