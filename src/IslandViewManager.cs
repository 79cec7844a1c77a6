using UnityEngine;
using DG.Tweening;

/// <summary>
/// The island screen's UI over the home island: the island shop, and the bars when the screen
/// comes back.
/// </summary>
public class IslandViewManager : MonoBehaviour {
	public IslandManager IslandManager { get; private set; }
	[SerializeField]
	private IslandShop m_islandShop;

	public IslandShop IslandShop {
		get { return m_islandShop; }
	}

	void Start() {
		transform.SetParent(GameObject.Find("UIRoot").transform, false);
		GetComponentInChildren<Canvas>().worldCamera = GameManager.Instance.uiCamera;
	}

	/// <summary>
	/// island is the player's home island; isFirstInit is true when the map is built and false
	/// after moving to the next island.
	/// </summary>
	public void Init(UserState user, bool isFirstInit, GameObject island) {
		IslandManager = island.GetComponent<IslandManager>();
	}

	/// <summary>
	/// After delay seconds brings back the bars, and the island shop when the island screen is
	/// current.
	/// </summary>
	public void Show(float delay) {
		DOVirtual.DelayedCall(delay, () => {
			UIManager.Instance.navigationBar.Show();
			UIManager.Instance.resourceBar.Show();
			if (GameManager.Instance.currentScreen == ScreenType.Island) {
				ShowIslandShop(true);
			}
		});
	}

	public void Dismiss() {
		HideIslandShop();
	}

	public void ShowIslandShop(bool animate) {
		IslandShop.Show(animate);
	}

	public void HideIslandShop() {
		IslandShop.Hide();
	}
}
