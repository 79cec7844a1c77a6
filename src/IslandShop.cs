using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

/// <summary>
/// The island screen's shop: a button that opens the panel of zone upgrades. The purchase of a
/// building is not part of this class.
/// </summary>
public class IslandShop : MonoBehaviour {
	private GameObject panel;
	private bool isOpen;

	public bool IsOpen {
		get { return isOpen; }
	}

	void Awake() {
		panel = transform.Find("Panel").gameObject;
		transform.Find("OpenButton").GetComponent<Button>().onClick.AddListener(Open);
		transform.Find("Panel/CloseButton").GetComponent<Button>().onClick.AddListener(() => Close(0.3f));
		panel.SetActive(false);
		gameObject.SetActive(false);
	}

	/// <summary>
	/// Zones of the current island whose next upgrade the gold balance pays for now.
	/// </summary>
	public static int AvailableItemsAmount() {
		UserState player = UserState.CurrentPlayer;
		int amount = 0;
		foreach (KeyValuePair<ZoneType, List<int>> zone in player.currIslandConfig.zonePrices) {
			int level = player.currIsland.UpgradeLevels.ContainsKey(zone.Key) ? player.currIsland.UpgradeLevels[zone.Key] : 0;
			if (level < zone.Value.Count && zone.Value[level] <= player.goldBalance) {
				amount++;
			}
		}
		return amount;
	}

	public void Show(bool animate) {
		if (gameObject.activeSelf) {
			return;
		}
		gameObject.SetActive(true);
		transform.DOKill();
		if (animate) {
			transform.localScale = Vector3.zero;
			transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
		} else {
			transform.localScale = Vector3.one;
		}
	}

	public void Hide() {
		isOpen = false;
		panel.transform.DOKill();
		panel.SetActive(false);
		transform.DOKill();
		gameObject.SetActive(false);
	}

	public void Open() {
		isOpen = true;
		panel.SetActive(true);
		panel.transform.DOKill();
		panel.transform.localScale = Vector3.zero;
		panel.transform.DOScale(1f, 0.3f).SetEase(Ease.OutBack);
	}

	public void Close(float duration) {
		if (!isOpen) {
			return;
		}
		isOpen = false;
		panel.transform.DOKill();
		panel.transform.DOScale(0f, duration).SetEase(Ease.InBack).OnComplete(() => panel.SetActive(false));
		// The build step, which opened the shop, ends when the shop is closed.
		TutorialManager.Instance.FinishTutorialStep(TutorialStep.Build);
	}

	/// <summary>
	/// Opens the shop on the island so the first building can be bought.
	/// </summary>
	public void StartBuildTutorial() {
		Show(true);
		Open();
	}
}
