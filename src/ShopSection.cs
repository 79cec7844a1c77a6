/// <summary>
/// Shop sections; every name X has the children "XTitle" and "XSection" in the shop content.
/// </summary>
public enum ShopSection
{
	SpecialOffer,
	FreeOffers,
	Spins
}
