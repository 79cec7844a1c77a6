/*
 * Awake finds the panel's children by path and wires its buttons. Each notification switch asks
 * the server for the opposite of the player's current flag and redraws the labels in the reply
 * callback. Open redraws the labels before the panel scales in, and Close scales it out and
 * deactivates it, which is what IsOpen reads.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Facebook.Unity;

/// <summary>
/// The wheel's settings panel, opened by the wheel's settings button: the two notification
/// switches (each shows the state the server last returned), Facebook connect/disconnect and the
/// coupon dialog. Open while its Panel is active.
/// </summary>
public class RouletteSettingsPanel : MonoBehaviour {
	public Button openButton;

	private Transform panel;
	private Text wrathStealState;
	private Text generalState;
	private Text facebookText;

	public bool IsOpen {
		get { return panel.gameObject.activeSelf; }
	}

	void Awake() {
		panel = transform.Find("Panel");
		wrathStealState = panel.Find("WrathStealNotifications/State").GetComponent<Text>();
		generalState = panel.Find("GeneralNotifications/State").GetComponent<Text>();
		facebookText = panel.Find("Facebook/Text").GetComponent<Text>();
		openButton.onClick.AddListener(Open);
		panel.Find("WrathStealNotifications").GetComponent<Button>().onClick.AddListener(() =>
			Singleton<NetworkManager>.Instance.SetWrathStealNotificationState(!UserState.CurrentPlayer.IsWrathStealNotificationsEnabled, r => Refresh()));
		panel.Find("GeneralNotifications").GetComponent<Button>().onClick.AddListener(() =>
			Singleton<NetworkManager>.Instance.SetGeneralNotificationState(!UserState.CurrentPlayer.IsGeneralNotificationsEnabled, r => Refresh()));
		panel.Find("Facebook").GetComponent<Button>().onClick.AddListener(ConnectOrDisconnect);
		panel.Find("Coupon").GetComponent<Button>().onClick.AddListener(() => UIManager.Instance.ShowConsumeCouponDialog());
		panel.Find("CloseButton").GetComponent<Button>().onClick.AddListener(() => Close(0.3f));
	}

	public void Open() {
		Refresh();
		panel.gameObject.SetActive(true);
		// Killing a running Close keeps its OnComplete from deactivating the panel just after it
		// opened.
		panel.DOKill();
		panel.localScale = Vector3.zero;
		panel.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
	}

	public void Close(float duration) {
		// Stops an opening tween, so the two scale tweens don't fight.
		panel.DOKill();
		panel.DOScale(0f, duration).SetEase(Ease.InBack).OnComplete(() => panel.gameObject.SetActive(false));
	}

	void ConnectOrDisconnect() {
		if (FB.IsLoggedIn) {
			FacebookConnect.Disconnect();
			Refresh();
		} else {
			// The label follows FB.IsLoggedIn whatever connected says, so the callback only
			// redraws.
			FacebookConnect.ConnectWithCallback(connected => Refresh());
		}
	}

	void Refresh() {
		wrathStealState.text = Localize.Get(UserState.CurrentPlayer.IsWrathStealNotificationsEnabled ? "on" : "off");
		generalState.text = Localize.Get(UserState.CurrentPlayer.IsGeneralNotificationsEnabled ? "on" : "off");
		facebookText.text = Localize.Get(FB.IsLoggedIn ? "disconnect" : "connect");
	}
}
