/// <summary>
/// How a BuildingAnimation animates its sprite (serialized by number: Blink = 0, Fade = 1).
/// </summary>
public enum BuildingAnimationType
{
	Blink,
	Fade
}
