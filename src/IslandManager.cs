using UnityEngine;
using DG.Tweening;

/// <summary>
/// One island on the map, built from its island bundle: the art with a "Lock" child shown while
/// the island is locked and a "Worshipper" child shown once it is unlocked.
/// </summary>
public class IslandManager : MonoBehaviour {
	public bool isLocked { get; private set; }

	private Transform lockTransform;
	private Worshipper worshipper;

	/// <summary>
	/// The last four parameters describe a view of another player's island for an attack or a
	/// steal, which are not written here; the map passes null and false.
	/// </summary>
	public static GameObject CreateIsland(IslandState islandState, bool isVisited, bool locked, UserState owner, object opponentData, bool isAttack, bool isSteal, bool animate) {
		GameObject island = AssetUtils.GetGameObject("islands/" + islandState.islandName, "Island");
		island.name = islandState.islandName;
		IslandManager islandManager = island.AddComponent<IslandManager>();
		islandManager.isLocked = locked;
		islandManager.lockTransform = island.transform.Find("Lock");
		islandManager.lockTransform.gameObject.SetActive(locked);
		islandManager.worshipper = island.transform.Find("Worshipper").GetComponent<Worshipper>();
		islandManager.worshipper.gameObject.SetActive(!locked);

		MapManager.Instance.AddIslandScrollItem(islandManager);
		// The item just added sits before the content's trailing child; named after the island so
		// each one can be told apart.
		Transform content = MapManager.Instance.scrollRect.content;
		content.GetChild(content.childCount - 2).name = "IslandScrollItem_" + islandState.islandName;
		return island;
	}

	public void ShakeLock() {
		lockTransform.DOKill(true);
		// Four yoyo loops swing the lock out and back twice, ending upright.
		lockTransform.DOLocalRotate(new Vector3(0f, 0f, 15f), 0.08f).SetEase(Ease.InOutSine).SetLoops(4, LoopType.Yoyo);
	}

	public void UnlockIsland() {
		isLocked = false;
		lockTransform.DOKill(true);
		lockTransform.DOScale(0f, 0.5f).SetEase(Ease.InBack).OnComplete(() => lockTransform.gameObject.SetActive(false));
	}

	/// <summary>
	/// Keeps the worshipper from waving while the island-complete reward plays.
	/// </summary>
	public void PrepareWorshipperUpgrade() {
		worshipper.WaveWhenIdle = false;
	}

	public void UpgradeWorshipper() {
		worshipper.Upgraded();
		worshipper.HappyLong();
	}

	public void UnlockWorshipper() {
		worshipper.gameObject.SetActive(true);
		worshipper.transform.localScale = Vector3.zero;
		worshipper.transform.DOScale(1f, 0.5f).SetEase(Ease.OutBack);
	}
}
