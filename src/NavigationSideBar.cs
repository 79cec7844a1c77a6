/*
 * Drives a side bar of navigation buttons that slides in and out from the screen edge and reveals
 * buttons as the tutorial allows. Awake pairs each SideNavigationButton except Map with a prefab
 * button by position, renames it NavButton_<value> and sorts it into the visible or hidden list;
 * every later lookup goes through that name. Clicks pass only while the bar is shown and the
 * button is interactable, then fire ButtonPressed. CheckHiddenButtons moves buttons from hidden to
 * visible once the tutorial permits.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using DG.Tweening;

public class NavigationSideBar : MonoBehaviour {
    private float hidePositionX;
    private float showPositionX;
    /// <summary>
    /// Local X of a slid-in button, 3.24 units left of the hidden position.
    /// </summary>
    private float ButtonShowPositionX = 2.5f - 3.24f;
    private float ButtonHidePositionX = 2.5f;
    private bool visible = true;
    private List<SideNavigationButton> visibleButtons = new List<SideNavigationButton>();
    private List<SideNavigationButton> hiddenButtons = new List<SideNavigationButton>();
    /// <summary>
    /// Last count shown per button; it starts at -1, so any first SetBadge call with another value
    /// takes effect.
    /// </summary>
    private Dictionary<SideNavigationButton, int> badges = new Dictionary<SideNavigationButton, int>();

    public event Action<SideNavigationButton> ButtonPressed;

    void Awake() {
        int i = 0;
        foreach (var enumValue in Enum.GetValues(typeof(SideNavigationButton))) {
            SideNavigationButton navBtn = (SideNavigationButton)enumValue;
            if (navBtn == SideNavigationButton.Map) continue;
            // i counts only non-Map values, so Button_0, Button_1 and on follow enum order with
            // Map skipped.
            Transform buttonTransform = transform.Find(string.Format("Canvas/Button_{0}", i));
            buttonTransform.name = string.Format("NavButton_{0}", navBtn);
            buttonTransform.GetComponent<Button>().onClick.AddListener(() => HandleClick(navBtn));
            if (TutorialManager.Instance.ShouldShowNavBtn(navBtn)) {
                buttonTransform.localPosition = new Vector3(ButtonShowPositionX, buttonTransform.localPosition.y, buttonTransform.localPosition.z);
                visibleButtons.Add(navBtn);
            }
            else {
                buttonTransform.localPosition = new Vector3(ButtonHidePositionX, buttonTransform.localPosition.y, buttonTransform.localPosition.z);
                // In this branch ShouldShowNavBtn is false, so hidden buttons start
                // non-interactable until CheckHiddenButtons enables them.
                buttonTransform.GetComponent<Button>().interactable = TutorialManager.Instance.ShouldShowNavBtn(navBtn);
                hiddenButtons.Add(navBtn);
            }
            badges[navBtn] = -1;
            ++i;
        }
    }

    private void Start() {
        // Half the camera width in world units; 1920 px at 100 pixels per unit gives 9.6, and the
        // hidden position sits 4 units further right at 13.6.
        showPositionX = 0.5f * GameManager.Instance.uiCamera.pixelWidth / GameManager.Instance.UIPixelsPerUnit();
        hidePositionX = showPositionX + 4f;
        transform.position = new Vector3(hidePositionX, transform.position.y, transform.position.z);

        transform.SetParent(GameObject.Find("UIRoot").transform, false);
        GetComponentInChildren<Canvas>().worldCamera = GameManager.Instance.uiCamera;
    }

    public void GoTo(SideNavigationButton target) {
        HandleClick(target);
    }

    private void HandleClick(SideNavigationButton navButton) {
        if (!visible) {
            return;
        }
        Transform buttonTransform = transform.Find(string.Format("Canvas/NavButton_{0}", navButton));
        if (!buttonTransform.GetComponent<Button>().interactable) {
            return;
        }
        if (visibleButtons.Contains(navButton)) {
            // Clicking any already-visible button completes the GoToWheel step, passing
            // CheckHiddenButtons as the callback that reveals newly unlocked buttons.
            TutorialManager.Instance.FinishTutorialStep(TutorialStep.GoToWheel, CheckHiddenButtons);
        }
        
        if (ButtonPressed != null) {
            ButtonPressed(navButton);
        }
    }

    public 
    void Show() {
        if (!visible) {
            if (visibleButtons.Contains(SideNavigationButton.Island)) {
                Transform buttonTransform = transform.Find(string.Format("Canvas/NavButton_{0}", SideNavigationButton.Island));
                buttonTransform.DOKill();
                // The button for the current screen is parked at the hidden X; on any other screen
                // it is placed at the shown X.
                buttonTransform.localPosition = new Vector3(GameManager.Instance.currentScreen == ScreenType.Island ? ButtonHidePositionX : ButtonShowPositionX, buttonTransform.localPosition.y, buttonTransform.localPosition.z);
            }

            if (visibleButtons.Contains(SideNavigationButton.Wheel)) {
                Transform buttonTransform = transform.Find(string.Format("Canvas/NavButton_{0}", SideNavigationButton.Wheel));
                buttonTransform.DOKill();
                buttonTransform.localPosition = new Vector3(GameManager.Instance.currentScreen == ScreenType.Wheel ? ButtonHidePositionX : ButtonShowPositionX, buttonTransform.localPosition.y, buttonTransform.localPosition.z);
            }
            if (visibleButtons.Contains(SideNavigationButton.Friends)) {
                Transform buttonTransform = transform.Find(string.Format("Canvas/NavButton_{0}", SideNavigationButton.Friends));
                buttonTransform.DOKill();
                // Friends works the other way round: it is shown only on the wheel screen.
                buttonTransform.localPosition = new Vector3(GameManager.Instance.currentScreen == ScreenType.Wheel ? ButtonShowPositionX : ButtonHidePositionX, buttonTransform.localPosition.y, buttonTransform.localPosition.z);
            }

            visible = true;
            // Killing first stops a running hide slide from fighting the show slide.
            transform.DOKill();
            transform.DOMoveX(showPositionX, 0.7f).SetEase(Ease.OutCubic);
        }
    }

    public void Hide(bool animate) {
        if (visible) {
            visible = false;
            transform.DOKill();
            if (animate) {
                transform.DOMoveX(hidePositionX, 0.5f).SetEase(Ease.OutCubic);
            }
            else {
                transform.position = new Vector3(hidePositionX, transform.position.y, transform.position.z);
            }
        }
    }

    public void SetBadge(SideNavigationButton navBtn, int num, bool tweenText = false) {
        if (badges[navBtn] != num) {
            // The step sets how long the count animates: from 3 to 10 the step is 7, so the text
            // tweens for 0.7 s, capped at 5 s for jumps of 50 or more.
            int step = Mathf.Abs(num - badges[navBtn]);
            badges[navBtn] = num;
            Transform badgeTransform = transform.Find(string.Format("Canvas/NavButton_{0}/Badge", navBtn));
            // Zero or a negative count hides the badge.
            if (num <= 0) {
                badgeTransform.gameObject.SetActive(false);
            }
            else {
                badgeTransform.gameObject.SetActive(true);
                Text badgeText = badgeTransform.Find("Text").GetComponent<Text>();
                if (tweenText) {
                    Utils.TweenText(badgeText, num, Mathf.Min(5f, 0.1f * step));
                }
                else {
                    badgeText.text = num.ToString();
                }
            }
        }
    }

    public void CheckHiddenButtons() {
        for (int i = 0; i < hiddenButtons.Count; i++) {
            SideNavigationButton navBtn = hiddenButtons[i];
            if (TutorialManager.Instance.ShouldShowNavBtn(navBtn)) {
                Transform buttonTransform = transform.Find(string.Format("Canvas/NavButton_{0}", navBtn));
                buttonTransform.GetComponent<Button>().interactable = true;
                hiddenButtons.Remove(navBtn);
                visibleButtons.Add(navBtn);
                // Wheel on the wheel screen or Island on the island screen is enabled but left at
                // the hidden X; Show places it later.
                if (((navBtn == SideNavigationButton.Wheel && GameManager.Instance.currentScreen == ScreenType.Wheel) || (navBtn == SideNavigationButton.Island && GameManager.Instance.currentScreen == ScreenType.Island))) {
                        
                }
                else {
                    buttonTransform.DOLocalMoveX(ButtonShowPositionX, 0.7f).SetEase(Ease.OutCubic);
                }
                // Removing shifts later items down one slot, so the index steps back to check the
                // item now at the same position.
                --i;
            }
        }
    }

    public void NudgeButton(SideNavigationButton button) {
        Transform buttonTransform = transform.Find(string.Format("Canvas/NavButton_{0}", button));
        // A relative yoyo of 0.35 units over four 0.15 s legs moves out, back, out and back,
        // ending where it began after 0.6 s.
        buttonTransform.DOLocalMoveX(0.35f, 0.15f).SetRelative().SetEase(Ease.InOutSine).SetLoops(4, LoopType.Yoyo);
    }

    public void StartGoToWheelTutorial() {
        Show();
        CheckHiddenButtons();

        // After a second, nudge the Wheel button only if the player is still on the island screen.
        DOVirtual.DelayedCall(1f, () => {
            if (GameManager.Instance.currentScreen == ScreenType.Island) {
                NudgeButton(SideNavigationButton.Wheel);
            }
        }, false);
    }
}
