/// <summary>
/// Picture of the onboarding helper; the number picks the sprite "UI/Sprites/helper_<number>".
/// </summary>
public enum OnboardingImage
{
	Happy,
	Lightning
}
