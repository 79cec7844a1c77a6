using UnityEngine;
using DG.Tweening;

/// <summary>
/// The wheel's special-offer panel; open while its object is active.
/// </summary>
public class RouletteSpecialOfferPanel : MonoBehaviour {
	public bool IsOpen {
		get { return gameObject.activeSelf; }
	}

	public void Close(float duration) {
		transform.DOKill();
		transform.DOScale(0f, duration).SetEase(Ease.InBack).OnComplete(() => gameObject.SetActive(false));
	}
}
