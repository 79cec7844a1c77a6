/// <summary>
/// Tutorial steps, in the order TutorialManager maps them to tutorial state keys.
/// </summary>
public enum TutorialStep
{
	Welcome,
	Build,
	GoToWheel,
	Steal,
	ShopButton,
	NavigateToMap,
	DailyOffer
}
