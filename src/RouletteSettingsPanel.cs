using UnityEngine;
using DG.Tweening;

/// <summary>
/// The wheel's settings panel; open while its object is active.
/// </summary>
public class RouletteSettingsPanel : MonoBehaviour {
	public bool IsOpen {
		get { return gameObject.activeSelf; }
	}

	public void Close(float duration) {
		transform.DOKill();
		transform.DOScale(0f, duration).SetEase(Ease.InBack).OnComplete(() => gameObject.SetActive(false));
	}
}
