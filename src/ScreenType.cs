/// <summary>
/// The screen the game currently shows.
/// </summary>
public enum ScreenType
{
	Wheel,
	Island,
	Map,
	Friends,
	Shop
}
