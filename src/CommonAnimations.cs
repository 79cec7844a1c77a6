/*
 * Plays reward presentations on the UI: a pop-up "+N" text, a sliding character animation,
 * particle bursts, a shield that flies to the resource bar, and spin-pack icons that fly to the
 * roulette's pack counter. PlayAnimationByPrize picks one of these by prize type. Each step is
 * staggered with DOTween delayed calls, so every method returns at once and its optional callback
 * runs only after the last scheduled step. Each visual is spawned through AssetUtils.GetGameObject
 * and destroyed on a timer by the method that spawned it. ShopAtlas stays null until Init runs.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using DG.Tweening;

using DarkTonic.MasterAudio;

public class CommonAnimations {
	/// <summary>
	/// Shop atlas sprites keyed by sprite name, filled only by Init.
	/// </summary>
	public static Dictionary<string, Sprite> ShopAtlas { get; private set; }

	public static void Init() {
		ShopAtlas = new Dictionary<string, Sprite>();
		// Dictionary.Add throws if two sprites in the atlas share a name.
		foreach(var sprite in AssetUtils.GetSpritesFromAtlas("UI/Shop/ShopAtlas")) {
			ShopAtlas.Add(sprite.name, sprite);
		}
	}

	/// <summary>
	/// For Spins and Gold the callback fires 1.8 s after the call, after the particles start at 0.8
	/// s. SpinsPack and Shield hand the callback to their own animations. Any other prize type
	/// calls it at once with no animation.
	/// </summary>
	public static void PlayAnimationByPrize(int productAmount, PrizeType prizeType, Action callback = null) {
		switch(prizeType) {
		case PrizeType.SpinsPack:
			ReceiveSpinPacks(productAmount, true, true, callback);
			break;
		case PrizeType.Spins: {
				// Singular only when the amount is exactly 1: 1 gives "+1 SPIN" and 3 gives "+3
				// SPINS".
				var plusSpinsText = string.Format("+{0} SPIN{1}", productAmount, productAmount == 1 ? string.Empty : "S");
				ShowPlusProductText(plusSpinsText, 1.0f);
				// Passing false makes these delays follow Time.timeScale.
				DOVirtual.DelayedCall(0.5f, () => ShowKidGivesAnimation(1.0f), false);
				DOVirtual.DelayedCall(0.8f, () => ShowProductParticles(ProductType.Spins, productAmount), false);
				if(callback != null) {
					DOVirtual.DelayedCall(1.8f, () => callback(), false);
				}
				break;
			}
		case PrizeType.Gold: {
				var plusGoldText = string.Format("+{0} GOLD", Utils.NumberToShortString(productAmount, 3, 0));
				ShowPlusProductText(plusGoldText, 1.0f);
				float goldMultiplier = 0.0005f;
				DOVirtual.DelayedCall(0.5f, () => ShowKidGivesAnimation(1.0f), false);
				// The coin count is scaled down from the gold amount, so 10000 gold gives 5 coins
				// and 900 gold gives 0.45, which rounds to 0.
				DOVirtual.DelayedCall(0.8f, () => ShowProductParticles(ProductType.Gold, Mathf.RoundToInt(productAmount * goldMultiplier)), false);
				if(callback != null) {
					DOVirtual.DelayedCall(1.8f, () => callback(), false);
				}
				break;
			}
		case PrizeType.Shield:
			ShieldAnimation(callback);
			break;
		default:
			if(callback != null) {
				callback();
			}
			break;
		}
	}

	/// <summary>
	/// The localization key is built from the lowercased product type, so ProductType.Gold gives
	/// "+x_gold". The text holds for 0.7 s plus animationTimeAddition before it fades. A non-null
	/// bursts replaces the single burst of productAmount particles. There is no callback.
	/// </summary>
	public static void ShowKidGivesParticlesAnimation(ProductType productType, int productAmount, ParticleSystem.Burst[] bursts = null, float animationTimeAddition = 0.0f) {
		var plusProductText = string.Format(Localize.Get("+x_" + productType.ToString().ToLower()), Utils.NumberToShortString(productAmount, 3, 0));
		ShowPlusProductText(plusProductText, 0.7f + animationTimeAddition);
		DOVirtual.DelayedCall(0.5f, () => ShowKidGivesAnimation(1.0f + animationTimeAddition), false);
		DOVirtual.DelayedCall(0.8f, () => {
			if(bursts == null) {
				ShowProductParticles(productType, productAmount);
			} else {
				ShowProductParticles(productType, bursts);
			}
		}, false);
	}

	/// <summary>
	/// Spawns a new animator on each call. After showDuration it resets with Rebind, plays the
	/// reverse clip, slides out to local x 7.2 after 0.2 s, and is destroyed 1 s later.
	/// </summary>
	public static void ShowKidGivesAnimation(float showDuration) {
		var KidGivesAnimator = AssetUtils.GetGameObject("UI/Shop/KidGivesAnimation").GetComponent<Animator>();
		KidGivesAnimator.Play("KidGivesAnimation");
		KidGivesAnimator.transform.DOLocalMoveX(3.2f, 0.2f);
		DOVirtual.DelayedCall(showDuration, () => {
			KidGivesAnimator.StopPlayback();
			KidGivesAnimator.Rebind();
			KidGivesAnimator.Play("KidGivesReverseAnimation");
			KidGivesAnimator.transform.DOLocalMoveX(7.2f, 0.15f).SetDelay(0.2f);
			Utils.Destroy(KidGivesAnimator.gameObject, 1.0f);
		}, false);
	}

	#region Particles

	public static void ShowProductParticles(ProductType type, int amount) {
		// Wraps the amount into one burst at time 0.
		ShowProductParticles(type, new ParticleSystem.Burst[] { new ParticleSystem.Burst(0, (short)amount) });
	}

	/// <summary>
	/// The spin prefab is chosen by the first burst's minCount: 1 picks One, 2 to 4 picks Offer,
	/// and 5 or more picks Shop, so 3 spins uses SpinsBurstThrow_Offer. Product types other than
	/// Spins and Gold spawn nothing.
	/// </summary>
	public static void ShowProductParticles(ProductType type, ParticleSystem.Burst[] bursts) {
		String particlesURL = null;
		switch(type) {
		case ProductType.Spins:
			if(bursts[0].minCount == 1) {
				particlesURL = "SpinsBurstThrow_One";
			} else if(bursts[0].minCount < 5) {
				particlesURL = "SpinsBurstThrow_Offer";
			} else {
				particlesURL = "SpinsBurstThrow_Shop";
			}
			break;
		case ProductType.Gold:
			particlesURL = "CoinsBurstThrow";
			break;
		default:
			break;
		}

		if(particlesURL != null) {
			var particleGO = AssetUtils.GetGameObject("Common/Particles/" + particlesURL);
			// Parented to the perspective UI camera, so the local position puts it at a fixed spot
			// 20 units in front of that camera.
			particleGO.transform.parent = GameManager.Instance.perspectiveUICamera.transform;
			particleGO.transform.localPosition = new Vector3(1.5f, -8.1f, 20f);
			particleGO.GetComponent<ParticleSystem>().startSize = 0.7f;
			particleGO.GetComponent<ParticleSystem>().emission.SetBursts(bursts);
			particleGO.GetComponent<ParticleSystem>().Play();
			Utils.Destroy(particleGO, particleGO.GetComponent<ParticleSystem>().duration);
		}
	}
	#endregion

	/// <summary>
	/// The text grows from 0 to scale 1.5 with an overshoot over 0.7 s, holds for
	/// durationUntilFade, then fades the text and every Shadow colour over 0.3 s. The object is
	/// destroyed when the text fade ends, about 1.0 s plus durationUntilFade after the call.
	/// </summary>
	public static void ShowPlusProductText(string textToDisplay, float durationUntilFade) {
		var plusProductTextGO = AssetUtils.GetGameObject("UI/Shop/PlusProductText");
		var text = plusProductTextGO.transform.Find("Canvas/Text").GetComponent<Text>();
		text.transform.localScale = Vector3.zero;
		text.text = textToDisplay;
		var sequence = DOTween.Sequence();
		sequence.Append(text.transform.DOScale(1.5f, 0.7f).SetEase(Ease.OutBack, 1));
		sequence.AppendInterval(durationUntilFade);
		sequence.AppendCallback(() => {
			text.DOFade(0f, 0.3f).OnComplete(() => {
				Utils.Destroy(plusProductTextGO, 0f);
			});

			foreach(var shadow in text.GetComponents<Shadow>()) {
				// Copied to a local so each tween's getter and setter capture a single shadow.
				var localShadow = shadow;
				DOTween.To(() => localShadow.effectColor, (Color c) => localShadow.effectColor = c, new Color(1f, 1f, 1f, 0f), 0.3f);
			}
		});
		MasterAudio.PlaySoundAndForget("reward");
	}

	/// <summary>
	/// The shield icon spawns 22.6 units in front of the perspective UI camera and rises 4 units
	/// starting at 0.2 s. At 2.1 s it flies to just above the next shield slot while shrinking, and
	/// hit particles burst where it lands. The bar is refreshed and the callback run 0.1 s after
	/// the shrink ends, about 2.8 s after the call.
	/// </summary>
	public static void ShieldAnimation(Action callback) {
		MasterAudio.PlaySoundAndForget("reward");
		MasterAudio.PlaySoundAndForget("reward_shield");
		var OfferParticles = AssetUtils.GetGameObject("UI/Shop/FreeOfferPrizePS");
		OfferParticles.transform.position = GameManager.Instance.perspectiveUICamera.transform.position + new Vector3(0f, 0f, 22.6f);
		OfferParticles.layer = LayerMask.NameToLayer("UIPerspective");
		OfferParticles.GetComponent<ParticleSystem>().Play();
		Utils.Destroy(OfferParticles, OfferParticles.GetComponent<ParticleSystem>().duration);

		var uiCamera = GameObject.Find("UICamera").GetComponent<Camera>();
		var shieldSkeletonAnim = AssetUtils.GetGameObject("UI/Shop/IconShield").GetComponent<SkeletonAnimation>();
		shieldSkeletonAnim.transform.position = GameManager.Instance.perspectiveUICamera.transform.position + new Vector3(0f, 0f, 22.6f);
		shieldSkeletonAnim.transform.DOLocalMoveZ(-0.25f, 0.05f).SetDelay(0.5f);
		shieldSkeletonAnim.GetComponent<MeshRenderer>().sortingOrder = 110;

		var shieldTargetPosition = UIManager.Instance.resourceBar.GetNextShieldWorldPosition();
		shieldTargetPosition = new Vector3(shieldTargetPosition.x, shieldTargetPosition.y + 0.27f, -uiCamera.transform.position.z);	// hack to move the shield a bit up
		shieldSkeletonAnim.state.SetAnimation(0, "animation", false);
		shieldSkeletonAnim.transform.DOLocalMoveY(4.0f, 0.5f).SetRelative().SetDelay(0.2f);

		DOVirtual.DelayedCall(2.1f, () => {
				shieldSkeletonAnim.transform.DOMove(shieldTargetPosition, 0.7f).SetEase(Ease.InBack).OnComplete(() => {
					var shieldHitPS = AssetUtils.GetGameObject("Common/Particles/ShieldHitPS");
					// The hit point sits 0.25 below the raised target, close to the slot itself.
					var globalHitPosition = shieldTargetPosition - new Vector3(0, 0.25f, 0.0f);
					shieldHitPS.transform.position = globalHitPosition;
					shieldHitPS.GetComponent<ParticleSystem>().Play();
					Utils.Destroy(shieldHitPS, 3.0f);
				});

				shieldSkeletonAnim.transform.DOScale(Vector3.one * 0.12f, 0.5f).SetDelay(0.1f).OnComplete(() => {
						Utils.Destroy(shieldSkeletonAnim.gameObject, 0.15f);
						DOVirtual.DelayedCall(0.1f, () => {
								// Refreshing only after the icon has shrunk makes the new shield
								// appear as the icon lands.
								UIManager.Instance.resourceBar.UpdateShields();
								if(callback != null) {
									callback();
								}
						}, false);
				});
		}, false);
	}

	/// <summary>
	/// Shows one icon per pack and flies each one to the roulette's spin-pack icon, 0.2 s apart,
	/// adding one to its Amount as each arrives. Cleanup and the callback run at 4.5 s plus 0.2 s
	/// per icon, so 3 packs finish at 5.1 s. A count of 0 or less still shows the original icon,
	/// which flies once.
	/// </summary>
	public static void ReceiveSpinPacks(int numberOfSpinPacks, bool showShine, bool showOverlay, Action callback = null) {
		GameObject spinPackReward = AssetUtils.GetGameObject("Wheel/SpinPackReward");

		// Overlay
		var overlay = spinPackReward.transform.Find("Overlay").GetComponent<SpriteRenderer>();
		overlay.gameObject.SetActive(showOverlay);
		if(showOverlay) {
			overlay.color = new Color(0, 0, 0, 0);
			overlay.DOColor(new Color(0, 0, 0, 0.5f), 0.3f);
		}

		// Shine (particle)
		var shine = spinPackReward.transform.Find("Shine").gameObject;
		shine.SetActive(showShine);

		// Icons
		var icon = spinPackReward.transform.Find("Icon").gameObject;
		// Kept because each icon is set to zero scale and then grown back to this scale.
		var iconLocalScale = icon.transform.localScale;
		var icons = new List<GameObject> { icon };
		for(int i = 0; i < numberOfSpinPacks - 1; ++i) {
			// add duplicates of the icon, one per extra pack
			var spinPackIconAux = GameObject.Instantiate(icon);
			spinPackIconAux.transform.parent = icon.transform.parent;
			spinPackIconAux.transform.localPosition = icon.transform.localPosition;
			spinPackIconAux.transform.localScale = icon.transform.localScale;
			spinPackIconAux.GetComponent<SpriteRenderer>().sortingOrder = icon.GetComponent<SpriteRenderer>().sortingOrder + i + 1;
			// Each copy sorts one higher and goes to the front, so 3 packs give copy2, copy1,
			// original, and the topmost copy flies first.
			icons.Insert(0, spinPackIconAux);
		}

		// Add animations
		if(showShine) {
			// Delayed calls without the false argument use DOVirtual's default of unscaled time,
			// while the final cleanup call follows Time.timeScale.
			DOVirtual.DelayedCall(2.0f, () => {
				shine.GetComponent<ParticleSystem>().Stop();
			});
		}

		if(showOverlay) {
			DOVirtual.DelayedCall(3.0f, () => {
				overlay.DOColor(new Color(0, 0, 0, 0), 0.5f);
			});
		}

		// Container text
		DOVirtual.DelayedCall(0.2f, () => {
			string spinText = Localize.Get("+x_spins");
			// The amount shown is packs times the player's SpinsMax, so 2 packs with SpinsMax 50
			// show 100.
			ShowPlusProductText(string.Format(spinText, numberOfSpinPacks * UserState.CurrentPlayer.SpinsMax), 1f);
		});

		// Icons animations
		SpinPackIcon spinPackIcon = GameManager.Instance.roulette.spinPack;
		// Read before the icon is forced visible at 1.5 s, so it is hidden again at the end only
		// if it started hidden.
		bool hideSpinPackIcon = !spinPackIcon.IsVisible;

		DOVirtual.DelayedCall(1.5f, () => {
			// Show spin pack UI
			if(!spinPackIcon.IsVisible) {
				spinPackIcon.Show();
			}
			// Raised while the icons fly and reset to 0 at the later cleanup.
			spinPackIcon.transform.GetComponentInChildren<Canvas>().sortingOrder = 250;
		});

		for(int i = 0; i < icons.Count; i++) {
			var iconObj = icons[i];
			iconObj.transform.localScale = Vector3.zero;
			DOVirtual.DelayedCall(0.2f, () => {
				iconObj.transform.DOScale(iconLocalScale, 0.7f).SetEase(Ease.OutBack, 1);
			});
			// Icon i departs at 2.0 s plus 0.2 s times i, and the target position is read when it
			// departs.
			DOVirtual.DelayedCall(2.0f + i * 0.2f, () => {
				iconObj.transform.DOMove(GameManager.Instance.roulette.spinPack.transform.position, 0.7f).SetEase(Ease.InBack);
				iconObj.transform.DOScale(0.2f * iconLocalScale, 0.2f).SetDelay(0.5f).SetEase(Ease.Linear);
				GameObject.Destroy(iconObj, 1f);

				DOVirtual.DelayedCall(0.5f, () => {
					// Counted 0.5 s into the 0.7 s flight, as the icon nears the target.
					spinPackIcon.Amount++;
				});
			});
		}

		// Runs 1.5 s after the last icon departs, so 3 packs give 4.1 s against a last departure
		// at 2.4 s.
		DOVirtual.DelayedCall(3.5f + icons.Count * 0.2f, () => {
			spinPackIcon.transform.GetComponentInChildren<Canvas>().sortingOrder = 0;
			if(hideSpinPackIcon) {
				spinPackIcon.Hide(false);
			}
		});

		DOVirtual.DelayedCall(4.5f + icons.Count * 0.2f, () => {
			GameObject.Destroy(spinPackReward);

			if(callback != null) {
				callback();
			}
		}, false);
	}
}
