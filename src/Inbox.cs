/*
 * Shows the player's inbox messages (attack, shield, steal) as a popup list and keeps the rows
 * hidden behind a blocking overlay until every message's profile picture is resolved. Init removes
 * old rows and builds one row per message. Each row counts as ready right away or when its picture
 * download calls back, and when the count equals the message count, ShowMessages reveals the rows
 * and lifts the overlay. Close clears the player's stored messages, slides the popup away, brings
 * back the bars and screen-specific UI, and after one second Dismiss destroys the popup and marks
 * the messages read.
 */
using System.Collections.Generic;
using Boomlagoon.JSON;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class Inbox : MonoBehaviour {
	[SerializeField]	private Image m_topGoldLine;
	[SerializeField]	private Image m_background;
	[SerializeField]	private ScrollRect m_scrollView;
	[SerializeField]	private Image m_closeButtonBG;
	[SerializeField]	private Button m_closeButton;
	[SerializeField]	private OverlayUI m_overlayUI;

	[SerializeField]	private Sprite m_shieldSprite;
	[SerializeField]	private Sprite m_stealSprite;
	[SerializeField]	private Sprite m_attackSprite;

	private List<GameObject> m_items = new List<GameObject>();

	/// <summary>
	/// Local Y targets for the slide tweens in Show and Hide.
	/// </summary>
	private const float ShowPositionY = 2.07f;
	private const float HidePositionY = -20f;

	public bool Visible { get; private set; }
	/// <summary>
	/// Set in OnDestroy; download callbacks check it so they neither assign sprites to a destroyed
	/// popup nor call ShowMessages.
	/// </summary>
	private bool destroyed = false;
	/// <summary>
	/// Number of rows whose picture is resolved; Init compares it with messages.Count to decide
	/// when to reveal the list.
	/// </summary>
	private int readyMessagesCount;

	void Awake() {
		// Starts true so the first Hide really runs, while Show does nothing until the popup has
		// been hidden.
		Visible = true;
		
		Rect screenSize = GameManager.Instance.uiCamera.pixelRect;
		
		// resize the scrollview content container
		m_scrollView.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, screenSize.width / GameManager.Instance.UIPixelsPerUnit() / m_scrollView.GetComponent<RectTransform>().lossyScale.x);
		// orthographicSize is half the view height, so a factor of 1.8 makes the list 90% of the
		// visible height.
		m_scrollView.GetComponent<RectTransform>().SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, GameManager.Instance.uiCamera.orthographicSize / m_scrollView.GetComponent<RectTransform>().lossyScale.y * 1.8f);
		
		m_topGoldLine.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, screenSize.width / GameManager.Instance.UIPixelsPerUnit() / m_topGoldLine.rectTransform.lossyScale.x);
		m_background.rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, screenSize.width / GameManager.Instance.UIPixelsPerUnit() / m_background.rectTransform.lossyScale.x);

		m_closeButton.onClick.AddListener(Close);
		// The close button background stays hidden until ShowMessages runs.
		m_closeButtonBG.enabled = false;
	}

	void Start() {
		// Points the overlay canvas at the same UI camera the rest of the popup is sized against.
		m_overlayUI.GetComponentInChildren<Canvas>().worldCamera = GameManager.Instance.uiCamera;
	}

	public void Init(List<JSONObject> messages) {
		// Cleanup in case the popup goes back and two or more messages were received
		foreach (var go in m_items) {
			Utils.Destroy(go);
		}
		m_items.Clear();

		// Wait until the player icons have been downloaded
		readyMessagesCount = 0;

		// Block interaction until icons are ready
		m_overlayUI.Show(true);
		// With an empty list the loop never runs, so the count never matches and the overlay stays
		// shown.
		foreach (JSONObject message in messages) {
			// Create instance of InboxItem
			GameObject item = AssetUtils.GetGameObject("UI/Inbox/InboxItem");
			Transform itemTransform = item.transform;

			// The prefab's local scale and position are saved before SetParent and restored after
			// it, because SetParent by default keeps the world transform and would change them.
			Vector3 localScale = itemTransform.localScale;
			Vector3 localPos = itemTransform.localPosition;

			itemTransform.SetParent(m_scrollView.content);

			itemTransform.localScale = localScale;
			itemTransform.localPosition = localPos;

			// Rows stay inactive until ShowMessages runs.
			item.SetActive(false);

			m_items.Add(item);

			itemTransform.Find("PlayerName").GetComponent<Text>().text = message.GetString("userName");

			Image typeImage = itemTransform.Find("Icon").GetComponent<Image>();
			Text typeText = itemTransform.Find("MessageText").GetComponent<Text>();
			// An unknown messageType leaves the icon and text as they are in the prefab; only the
			// attack and steal cases reset the icon rotation.
			switch (message.GetString("messageType")) {
				case "attackMessage":
					typeImage.sprite = m_attackSprite;
					typeImage.rectTransform.rotation = Quaternion.identity;
					typeText.text = Localize.Get("inbox_attack_message");
					break;
				case "shieldMessage":
					typeImage.sprite = m_shieldSprite;
					typeText.text = Localize.Get("inbox_shield_message");
					break;
				case "stealMessage":
					typeImage.sprite = m_stealSprite;
					typeImage.rectTransform.rotation = Quaternion.identity;
					typeText.text = string.Format(Localize.Get("inbox_steal_message"), Utils.NumberToShortString(message.GetInt("goldStolen")));
					break;
			}

			// Get the profile picture
			Transform playerTransform = itemTransform.Find("PlayerImage");
			// A missing or empty island name falls back to "Greek", which selects the atlas key
			// "player_icon_Greek".
			string islandName = message.GetString("currIsland");
			if (string.IsNullOrEmpty(islandName)) {
				islandName = "Greek";
			}

			Image playerIcon = playerTransform.Find("IconMask/Icon").GetComponent<Image>();
			// The island icon is a placeholder that a downloaded picture replaces.
			playerIcon.sprite = PlayerUI.PlayerIconsAtlas["player_icon_" + islandName];
			string fbUserId = message.GetString("fbUserID");
			if (!string.IsNullOrEmpty(fbUserId)) {
				// Downloads may finish in any order; each callback still counts, even when the
				// texture is null or the popup is gone, so the total can reach messages.Count. A
				// callback for an item that a later Init has replaced is dropped.
				FacebookTextureCache.Instance.GetPicture(true, fbUserId, (Texture2D texture) => {
					if (!m_items.Contains(item)) {
						return;
					}
					if (texture != null && !destroyed) {
						// The sprite covers the whole texture, with its pivot at the centre.
						playerIcon.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f));
					}

					readyMessagesCount++;

					if (readyMessagesCount == messages.Count && !destroyed) {
						ShowMessages();
					}
				});
			} else {
				// With no Facebook id nothing is downloaded, so the row is ready at once; if no
				// message has an id, ShowMessages runs inside this loop on the last message.
				readyMessagesCount++;

				if (readyMessagesCount == messages.Count && !destroyed) {
					ShowMessages();
				}
			}
		}
	}

	void ShowMessages() {
		// Allow interaction
		m_overlayUI.Hide(true);

		// Show close button
		m_closeButtonBG.enabled = true;

		// Show items
		foreach (var go in m_items) {
			go.SetActive(true);
		}
	}

	void Close() {
		// Disabled first so further clicks cannot start the close sequence again.
		m_closeButton.interactable = false;
		UserState.CurrentPlayer.inboxMessages.Clear();

		Hide(true);
		// Timeline: Hide's slide runs from 0.2 s to 0.9 s, the bars return at 0.5 s, and Dismiss
		// runs at 1 s, after the slide has ended.
		DOVirtual.DelayedCall(1f, Dismiss);
		DOVirtual.DelayedCall(0.5f, delegate {
			UIManager.Instance.navigationBar.Show();
			UIManager.Instance.resourceBar.Show();

			if (GameManager.Instance.currentScreen == ScreenType.Wheel) {
				GameManager.Instance.roulette.ShowWheelUIButtons();
			} else if (GameManager.Instance.currentScreen == ScreenType.Island && !GameManager.Instance.ShouldShowMapTutorial()) {
				GameManager.Instance.islandView.ShowIslandShop(true);
			}
		});

		if (GameManager.Instance.currentScreen == ScreenType.Wheel) {
			GameManager.Instance.roulette.GoFromShopToWheel(false);
		} else if (GameManager.Instance.currentScreen == ScreenType.Island) {
			// Moves the map back to 0 after 0.4 s, undoing the 15.5 offset that Show applies.
			MapManager.Instance.transform.DOLocalMoveY(0f, 0.7f).SetEase(Ease.OutSine).SetDelay(0.4f);
		}
	}

	void Dismiss() {
		// Queues the next popup before this one leaves the popup stack and is destroyed, then
		// tells the server the messages are read.
		GameManager.Instance.ShowNextPopup();
		UIManager.Instance.PopPopupUI(gameObject);
		Utils.Destroy(gameObject);

		NetworkManager.Instance.MarkInboxMessagesRead();
		UIManager.Instance.RemoveInboxReference();
	}

	void OnDestroy() {
		destroyed = true;
	}

	public void Hide(bool animate) {
		if (Visible) {
			Visible = false;

			if (animate) {
				// The list content scrolls back to 0 while the popup itself drops to
				// HidePositionY, starting 0.2 s later.
				m_scrollView.content.transform.DOLocalMoveY(0f, 0.6f).SetEase(Ease.InCubic);

				DOVirtual.DelayedCall(0.2f, delegate {
					transform.DOLocalMoveY(HidePositionY, 0.7f).SetEase(Ease.InCubic);
				});
			} else {
				// Without animation the popup jumps straight to the hidden position.
				transform.localPosition = HidePositionY * Vector3.up;
			}
		}
	}

	public void Show() {
		if (!Visible) {
			if (GameManager.Instance.currentScreen == ScreenType.Wheel) {
				GameManager.Instance.roulette.GoFromWheelToShop(false);
			} else if (GameManager.Instance.currentScreen == ScreenType.Island) {
				MapManager.Instance.transform.DOLocalMoveY(15.5f, 1.2f).SetEase(Ease.OutSine);
			}

			DOVirtual.DelayedCall(0.3f, delegate {
				UIManager.Instance.PushPopupUI(gameObject);

				Visible = true;

				// After the 0.3 s delay the popup is pushed and marked visible, and the overlay is
				// sorted one above the popup canvas so it covers the rows.
				m_overlayUI.SetSortingOrder(GetComponentInChildren<Canvas>().sortingOrder + 1);

				transform.DOLocalMoveY(ShowPositionY, 0.7f).SetEase(Ease.OutCubic);
			});
		}
	}
}
