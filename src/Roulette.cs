using UnityEngine;
using DG.Tweening;

/// <summary>
/// The wheel screen: the wheel, its UI (spins balance and plus button), the spin pack icon and
/// the settings and special-offer panels. The spin itself is not part of this class.
/// </summary>
public class Roulette : MonoBehaviour {
	public enum State {
		Idle,
		NoSpins,
		Disabled
	}

	// The wheel moves up out of view, as the map does, while the shop or a panel covers it.
	private const float ShopPositionY = 15.5f;

	public GameObject rouletteUI;
	public RouletteSettingsPanel settings;
	public RouletteSpecialOfferPanel specialOffer;
	public SpinPackIcon spinPack;
	public State state = State.Disabled;

	private SpinsBalaceUI spinsBalanceUI;

	void Awake() {
		spinsBalanceUI = rouletteUI.GetComponent<SpinsBalaceUI>();
	}

	void Start() {
		rouletteUI.transform.SetParent(GameObject.Find("UIRoot").transform, false);
		rouletteUI.transform.Find("Canvas").GetComponent<Canvas>().worldCamera = GameManager.Instance.uiCamera;
	}

	void Update() {
		if (!rouletteUI.activeSelf) {
			return;
		}
		UserState player = UserState.CurrentPlayer;
		if (state != State.Disabled) {
			State previous = state;
			state = player.spinsBalance > 0 ? State.Idle : State.NoSpins;
			// Running out of spins offers the spins shop.
			if (state == State.NoSpins && previous == State.Idle) {
				UIManager.Instance.ShowOutOfSpinsPopup();
			}
		}
		spinsBalanceUI.SpinsCount = player.spinsBalance;
		// The next refill lands at spinsRefillTime while the balance is under the maximum.
		spinsBalanceUI.NextRefill = player.spinsBalance < player.SpinsMax ? Mathf.Max(0, player.spinsRefillTime - GameState.Instance.EstimatedServerTime) : -1;
	}

	public void Show(bool animateButtons, bool showBars) {
		gameObject.SetActive(true);
		state = UserState.CurrentPlayer.spinsBalance > 0 ? State.Idle : State.NoSpins;
		if (state == State.NoSpins) {
			UIManager.Instance.ShowOutOfSpinsPopup();
		}
		ShowWheelUIButtons(animateButtons);
		if (showBars) {
			DOVirtual.DelayedCall(0.3f, () => {
				UIManager.Instance.navigationBar.Show();
				UIManager.Instance.resourceBar.Show();
			});
		}
	}

	/// <summary>
	/// Leaves the wheel screen.
	/// </summary>
	public void Dismiss() {
		HideWheelUIButtons();
		state = State.Disabled;
		gameObject.SetActive(false);
	}

	public void Disable() {
		state = State.Disabled;
	}

	public void ShowWheelUIButtons(bool animate = true) {
		if (rouletteUI.activeSelf) {
			return;
		}
		rouletteUI.SetActive(true);
		spinsBalanceUI.Init(UserState.CurrentPlayer.SpinsMax);
		if (animate) {
			rouletteUI.transform.localScale = Vector3.zero;
			rouletteUI.transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
		} else {
			rouletteUI.transform.localScale = Vector3.one;
		}
		spinPack.Show();
	}

	void HideWheelUIButtons() {
		rouletteUI.transform.DOKill();
		rouletteUI.SetActive(false);
		spinPack.Hide();
	}

	public void GoFromWheelToShop(bool immediate) {
		HideWheelUIButtons();
		transform.DOKill();
		if (immediate) {
			transform.localPosition = new Vector3(transform.localPosition.x, ShopPositionY, transform.localPosition.z);
		} else {
			transform.DOLocalMoveY(ShopPositionY, 1.2f).SetEase(Ease.OutSine);
		}
	}

	public void GoFromShopToWheel(bool immediate) {
		transform.DOKill();
		if (immediate) {
			transform.localPosition = new Vector3(transform.localPosition.x, 0f, transform.localPosition.z);
		} else {
			transform.DOLocalMoveY(0f, 0.7f).SetEase(Ease.OutSine).SetDelay(0.4f);
		}
	}

	/// <summary>
	/// A new special offer the player has not seen is announced by the shop button's bubble, unless
	/// a bubble already waits for the button's pop-in.
	/// </summary>
	public void InitSpecialOffer() {
		if (!ShopButton.Instance.displaySpecialOfferBubbleOnShow && UserState.CurrentPlayer.HaveSpecialOffer() && !(UserState.CurrentPlayer.specialOffer.ContainsKey("is_shown") && UserState.CurrentPlayer.specialOffer.GetBoolean("is_shown"))) {
			ShopButton.Instance.ShowSpecialOfferBubble();
		}
	}

	/// <summary>
	/// After a glory level-up the glory bar starts over toward the next charged tile.
	/// </summary>
	public void ChargeTileAfterLevelUp() {
		UIManager.Instance.UpdateGlory();
	}
}
