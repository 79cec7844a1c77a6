/*
 * Tracks the onboarding tutorial steps, each tied to a flag key in the player's tutorial state.
 * StartTutorialStep skips finished steps, remembers the step and its callback, and starts the
 * step's presentation. FinishTutorialStep marks the step complete and, if it is the current step,
 * runs the stored and passed callbacks and clears it. Completion sets the flag locally right away
 * and sends it to the server. ShouldShowNavBtn uses the same checks to decide which side buttons
 * appear.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using Boomlagoon.JSON;
using System;
using Facebook.Unity;

internal class TutorialManager : Singleton<TutorialManager>
{
    /// <summary>
    /// This is null when no step is running. It is compared in FinishTutorialStep and
    /// ShouldShowNavBtn.
    /// </summary>
    private TutorialStep? currentStep;
    private Action currentStepCallback;

    private Dictionary<TutorialStep, string> tutorialStepMap;

    public TutorialManager()
    {
        tutorialStepMap = new Dictionary<TutorialStep, string>
        {
            { TutorialStep.Welcome, "firstIslandPopupShown" },
            { TutorialStep.Build, "shopHighlighted" },
            { TutorialStep.GoToWheel, "wheelButtonHighlighted" },
            { TutorialStep.Steal, "stealPopupShown" },
            { TutorialStep.ShopButton, "shopButton" },
            { TutorialStep.NavigateToMap, "navigateToMapPopupShown" },
            { TutorialStep.DailyOffer, "dailyOfferBubbleShown" }
        };
    }

    public void StartTutorialStep(TutorialStep step, Action callback = null)
    {
        if (IsTutorialStepCompleted(step))
        {
            return;
        }

		this.currentStep = step;
		currentStepCallback = callback;

        // Welcome, NavigateToMap and ShopButton finish when their helper is dismissed. Build,
        // GoToWheel and Steal are only launched here and stay current until FinishTutorialStep is
        // called with them. Other steps do nothing here beyond being stored.
        switch (step)
        {
            case TutorialStep.Welcome:
                OnboardingHelper.Display("tutorial_welcome_message", OnboardingImage.Happy, () =>
                {
                    FinishTutorialStep(TutorialStep.Welcome);
                });
                break;
            case TutorialStep.Build:
                DOVirtual.DelayedCall(0.3f, GameManager.Instance.islandView.IslandShop.StartBuildTutorial);
                break;
            case TutorialStep.GoToWheel:
                // After 3.5 s the island shop is hidden and a helper is shown. Dismissing that
                // helper starts the navigation bar's wheel tutorial instead of finishing the step.
                DOVirtual.DelayedCall(3.5f, () =>
                {
                    GameManager.Instance.islandView.HideIslandShop();
                    OnboardingHelper.Display("tutorial_go_to_wheel_message", OnboardingImage.Lightning, () =>
                    {
                        UIManager.Instance.navigationBar.StartGoToWheelTutorial();
                    });
                });
                break;
            case TutorialStep.Steal:
                GameManager.Instance.steal.StartStealTutorial();
                break;
            case TutorialStep.NavigateToMap:
                OnboardingHelper.Display("tutorial_nav_to_map_message", OnboardingImage.Happy, () =>
                {
                    FinishTutorialStep(TutorialStep.NavigateToMap);
                });
                break;
            case TutorialStep.ShopButton:
                OnboardingHelper.Display("tutorial_shop_message", OnboardingImage.Happy, () =>
                {
                    FinishTutorialStep(TutorialStep.ShopButton);
                });
                break;
        }
    }

    public void FinishTutorialStep(TutorialStep step, Action callback = null)
    {
        // Only the current step runs the stored callback and gets cleared. For any other step,
        // just its flag is set, the passed callback runs, and the current step is left as it was.
        if (currentStep.HasValue && currentStep.Value == step)
        {
            SetTutorialStepComplete(currentStep.Value);

            currentStepCallback?.Invoke();
            callback?.Invoke();

            currentStep = null;
            currentStepCallback = null;
        }
        else
        {
            SetTutorialStepComplete(step, callback);
        }
    }

    public void SetTutorialStepComplete(TutorialStep step, Action callback = null)
    {
        // If the flag is already true, the callback runs at once and no request is sent.
        if (UserState.CurrentPlayer.tutorialState.GetBoolean(tutorialStepMap[step]))
        {
            callback?.Invoke();
            return;
        }

        // The callback waits for the server's reply, but the local flag is set right after the
        // request goes out. That way IsTutorialStepCompleted returns true at once.
        Singleton<NetworkManager>.Instance.UpdateTutorialState(tutorialStepMap[step], true, (r) => {
            callback?.Invoke();
        });
        UserState.CurrentPlayer.tutorialState[tutorialStepMap[step]] = true;
    }

    public bool IsTutorialStepCompleted(TutorialStep step)
    {
        // Progress also counts as completion: any purchased building finishes Build, and any spin
        // finishes GoToWheel, even when no flag is set.
        if (step == TutorialStep.Build && UserState.CurrentPlayer.buildingsPurchased > 0) return true;
        if (step == TutorialStep.GoToWheel && UserState.CurrentPlayer.spinCount > 0) return true;

        return UserState.CurrentPlayer.tutorialState.ContainsKey(tutorialStepMap[step]) && UserState.CurrentPlayer.tutorialState.GetBoolean(tutorialStepMap[step]);
    }

    public bool ShouldShowNavBtn(SideNavigationButton button)
    {
        switch (button)
        {
            case SideNavigationButton.Wheel:
                // The wheel button also appears while its own step is running, so the player can
                // tap it.
                return IsTutorialStepCompleted(TutorialStep.GoToWheel) || currentStep == TutorialStep.GoToWheel;
            case SideNavigationButton.Island:
                return true;
            case SideNavigationButton.Friends:
                // The friends button needs Facebook support, plus either a shown login dialog or a
                // known Facebook user id.
                return FacebookConnect.IsSupported && (UserState.CurrentPlayer.isLoginDialogShown || UserState.CurrentPlayer.fbUserID != null);
            default:
                return true;
        }
    }
}
