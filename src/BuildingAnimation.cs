/*
 * Animates a building sprite at random, either as brief blinks of its renderer or as a fade in and
 * out. Timing comes from nextAnimationTime, which starts two seconds after enabling.
 */
using UnityEngine;
using DG.Tweening;

public class BuildingAnimation : MonoBehaviour {

	public BuildingAnimationType animationType;

	SpriteRenderer sprite;

	float nextAnimationTime;
	float lastAnimationTime;

	void Awake () {
		sprite = GetComponent<SpriteRenderer>();

		if (animationType == BuildingAnimationType.Blink) {
			sprite.GetComponent<Renderer>().enabled = false;
		}
		else if (animationType == BuildingAnimationType.Fade) {
			sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, 0);
		}
	}

	void OnEnable() {
		nextAnimationTime = Time.time + 2f;
	}
	
	void Update () {
		if(animationType == BuildingAnimationType.Blink && Time.time > nextAnimationTime) {
			// If more than a second has passed since the last blink, a 30% chance schedules a
			// quick second blink 0.3 to 0.5 s later. Otherwise the gap is 3 to 8 s.
			if (Time.time - lastAnimationTime > 1f && Random.value < 0.3f) {
				nextAnimationTime += Random.Range(0.3f, 0.5f);
			}
			else {
				nextAnimationTime += Random.Range(3f, 8f);
			}
			lastAnimationTime = Time.time;
			sprite.GetComponent<Renderer>().enabled = true;
			Utils.DelayedCall(transform, Random.Range(0.07f, 0.13f), ()=>{
				sprite.GetComponent<Renderer>().enabled = false;
			});
		}

		if(animationType == BuildingAnimationType.Fade && Time.time > nextAnimationTime) {
			nextAnimationTime += Random.Range(3f, 7f);
			Color color = sprite.color;
			color.a = 0;
			sprite.color = color;
			// Two yoyo loops fade the sprite in over 1.2 s, then back out.
			sprite.DOFade(1,1.2f).SetEase(Ease.InOutSine).SetLoops(2, LoopType.Yoyo);
		}
	}
}
