/// <summary>
/// Session counters that ErrorHandler attaches to error reports as "debug_<name>".
/// </summary>
public enum DebugInfoCounter
{
	fb_connect_popup,
	free_spins_popup,
	session_island_complete_count,
	shop_offers_count,
	shop_purchases_count,
	special_offer_bubble
}
