using UnityEngine;
using DG.Tweening;

/// <summary>
/// The top bar: gold and glory bars (ProgressBar children, driven by UIManager) and one shield
/// icon per shield the player holds ("Canvas/Content/Shields" children).
/// </summary>
public class ResourceBar : MonoBehaviour {
	// Hidden, the bar sits this far above its shown position.
	private const float HideOffsetY = 4f;

	private float showPositionY;
	private bool visible = true;
	private Transform shields;

	void Awake() {
		showPositionY = transform.localPosition.y;
		shields = transform.Find("Canvas/Content/Shields");
		UpdateShields();
	}

	void Start() {
		transform.SetParent(GameObject.Find("UIRoot").transform, false);
		GetComponentInChildren<Canvas>().worldCamera = GameManager.Instance.uiCamera;
	}

	public void Show() {
		if (visible) {
			return;
		}
		visible = true;
		transform.DOKill();
		transform.DOLocalMoveY(showPositionY, 0.5f).SetEase(Ease.OutCubic);
	}

	public void Hide(bool animate) {
		if (!visible) {
			return;
		}
		visible = false;
		transform.DOKill();
		if (animate) {
			transform.DOLocalMoveY(showPositionY + HideOffsetY, 0.5f).SetEase(Ease.InCubic);
		} else {
			transform.localPosition = new Vector3(transform.localPosition.x, showPositionY + HideOffsetY, transform.localPosition.z);
		}
	}

	/// <summary>
	/// Where the next shield lands: the first empty slot, or the last slot when all are full.
	/// </summary>
	public Vector3 GetNextShieldWorldPosition() {
		int index = Mathf.Min(UserState.CurrentPlayer.shields, shields.childCount - 1);
		return shields.GetChild(index).position;
	}

	public void UpdateShields() {
		for (int i = 0; i < shields.childCount; i++) {
			shields.GetChild(i).gameObject.SetActive(i < UserState.CurrentPlayer.shields);
		}
	}
}
