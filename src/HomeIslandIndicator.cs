using UnityEngine;
using DG.Tweening;

/// <summary>
/// Marker over the home island on the map; faded in on the map and out elsewhere.
/// </summary>
public class HomeIslandIndicator : MonoBehaviour {
	void Awake() {
		SpriteRenderer sprite = GetComponent<SpriteRenderer>();
		sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0f);
	}

	public void DoFadeIn(float duration) {
		GetComponent<SpriteRenderer>().DOKill();
		GetComponent<SpriteRenderer>().DOFade(1f, duration);
	}

	public void DoFadeOut(float duration) {
		GetComponent<SpriteRenderer>().DOKill();
		GetComponent<SpriteRenderer>().DOFade(0f, duration);
	}
}
