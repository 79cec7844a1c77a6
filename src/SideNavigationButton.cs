/// <summary>
/// Side bar buttons in display order; Map has no button of its own.
/// </summary>
public enum SideNavigationButton
{
	Wheel,
	Island,
	Map,
	Friends
}
