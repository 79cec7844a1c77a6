/// <summary>
/// Steals are not written here; this holds the steal step of the tutorial.
/// </summary>
public class StealController {
	public void StartStealTutorial() {
		OnboardingHelper.Display("tutorial_steal_message", OnboardingImage.Happy, () => {
			TutorialManager.Instance.FinishTutorialStep(TutorialStep.Steal);
		});
	}
}
