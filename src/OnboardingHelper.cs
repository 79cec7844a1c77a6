/*
 * Shows a modal onboarding helper: a dimming overlay, a picture and a speech bubble that pop in,
 * and a button that dismisses them. Awake wires up the child parts, parents the helper under the
 * UI root and starts the intro tweens and sounds. Display loads the prefab, sets its sprite,
 * localized text and callback, and blocks other UI under the Helper key. Dismiss plays the outro
 * and, 0.3 s later, unblocks the UI, destroys the helper and then runs the stored callback.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using System;
using DarkTonic.MasterAudio;

public class OnboardingHelper : MonoBehaviour
{
	public Image overlay;
    public Image image;
    public Image textBubble;
    public Text text;
    public Button button;

    [HideInInspector]
    public Action callback;

	void Awake()
	{
        overlay = transform.Find("Canvas/Overlay").GetComponent<Image>();
        image = transform.Find("Canvas/HelperImage").GetComponent<Image>();
        textBubble = transform.Find("Canvas/TextBubble").GetComponent<Image>();
        text = textBubble.transform.Find("Text").GetComponent<Text>();
        button = transform.Find("Canvas/Button").GetComponent<Button>();
        button.onClick.AddListener(Dismiss);
		// The button stays off until the delayed call further down turns it on after 1 s, by which
		// time both 0.3 s intro tweens have ended, so a tap can't start Dismiss mid-animation.
		button.interactable = false;

        transform.SetParent(GameObject.Find("UIRoot").transform, false);
        GetComponentInChildren<Canvas>().worldCamera = GameManager.Instance.uiCamera;

        // The prefab's overlay colour is saved as the fade-in target, and the overlay then starts
        // from fully transparent white.
        Color overlayColor = overlay.color;
        overlay.color = new Color(1f, 1f, 1f, 0f);

        image.transform.localScale = Vector3.zero;
        textBubble.transform.localScale = Vector3.zero;

        overlay.DOColor(overlayColor, 0.3f);
        image.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack);
        // The 0.3 s delay makes the bubble start growing only once the picture's 0.3 s scale-in is
        // done.
        textBubble.transform.DOScale(Vector3.one, 0.3f).SetEase(Ease.OutBack).SetDelay(0.3f);

        DOVirtual.DelayedCall(1f, () => button.interactable = true);

        MasterAudio.PlaySoundAndForget("ui_open", 1f, null, 0.1f);
        MasterAudio.PlaySoundAndForget("ui_bubble", 1f, null, 0.1f);
	}

    public static OnboardingHelper Display(string messageKey, OnboardingImage imageType, Action callback)
    {
        GameObject goOnboarding = AssetUtils.GetGameObject("UI/OnboardingHelper");
        OnboardingHelper onboardingHelper = goOnboarding.GetComponent<OnboardingHelper>();
        // The sprite path uses the enum's numeric value; for example, a value of 3 loads
        // "UI/Sprites/helper_3".
        onboardingHelper.image.sprite = AssetUtils.GetSprite($"UI/Sprites/helper_{(int)imageType}");
        onboardingHelper.text.text = Localize.Get(messageKey, onboardingHelper.text);
        onboardingHelper.callback = callback;

        if (UIManager.Instance != null)
        {
            UIManager.Instance.DisableUIInteractions(UIInteractionDisableKey.Helper);
        }

        return onboardingHelper;
    }

	public void Dismiss()
	{
		button.interactable = false;
        overlay.DOColor(new Color(1f, 1f, 1f, 0f), 0.2f);
        // Moving the bubble under the picture makes it shrink with the picture's scale tween, so
        // one tween closes both.
        textBubble.transform.SetParent(image.transform);
        image.transform.DOScale(Vector3.zero, 0.2f).SetEase(Ease.Linear);
        MasterAudio.PlaySoundAndForget("ui_close");
        
        // The 0.3 s wait outlasts the 0.2 s outro tweens, and the UI is unblocked before the
        // callback runs, so the callback starts with interactions enabled again.
        DOVirtual.DelayedCall(0.3f, () => {
            if (UIManager.Instance != null)
            {
                UIManager.Instance.EnableUIInteractions(UIInteractionDisableKey.Helper);
            }

            Utils.Destroy(this.gameObject);
            callback?.Invoke();
        });
	}
}
