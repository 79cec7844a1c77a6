/*
 * Plays the celebration shown when the player finishes the current island. Init checks whether
 * that island is the last in the configured order: if so, the celebration plays once, tracked by a
 * PlayerPrefs flag, and otherwise the popup destroys itself; for any other island it asks the
 * server to move on and shows the celebration with the returned reward, or reboots after an error
 * message. Show schedules a chain of delayed steps: confetti and sound at 0 s, fireworks at 1.5 s,
 * backdrop fade-in at 3 s, title at 3.5 s, fade-out at 6 s and the finish at 7.5 s. The finish
 * either shows the final message or hands the reward to MapManager, then destroys the popup.
 */
using System;
using Boomlagoon.JSON;
using DG.Tweening;
using DarkTonic.MasterAudio;
using UnityEngine;
using UnityEngine.UI;

public class IslandCompletePopup : MonoBehaviour {
	private GameObject backObj;
	private GameObject titleObj;
	private Canvas backCanvas;
	private bool isLastIsland;

	void Awake() {
		// Backdrop and title stay hidden until Show runs.
		backCanvas = transform.Find("BackCanvas").GetComponent<Canvas>();

		backObj = backCanvas.transform.Find("Back").gameObject;
		backObj.SetActive(false);

		titleObj = transform.Find("Canvas/Title").gameObject;
		titleObj.SetActive(false);
	}

	public void Init() {
		isLastIsland = GameConfig.Instance.islandOrder[GameConfig.Instance.islandOrder.Count - 1] == UserState.CurrentPlayer.currIsland.islandName;

		if (isLastIsland) {
			// An absent key reads as 0, so the last-island celebration plays only until the flag
			// is set at its end.
			if (PlayerPrefs.GetInt("AllDoneMessageShown") == 0) {
				Show(null);
			} else {
				Utils.Destroy(gameObject);
			}
		} else {
			// Automatic UI updates are paused during the server call and are re-enabled here only
			// when the call fails.
			UIManager.Instance.DisableAutomaticUIUpdates();

			NetworkManager.Instance.MoveToNextWorld((response) => {
				if (response.IsSuccessful) {
					Show(response.ResponseData.GetObject("reward"));
				} else {
					UIManager.Instance.EnableAutomaticUIUpdates();

					Message
					.Display("error", "move_to_next_island_faild_content", "ok")
					.AddOnMainBtnClick(AppStateManager.Instance.Reboot);
				}
			});
		}
	}

	void Show(JSONObject rewardData) {
		UIManager.Instance.DisableUIInteractions(UIInteractionDisableKey.IslandComplete);

		ErrorHandler.Instance.IncrementCounter(DebugInfoCounter.session_island_complete_count);

		backObj.SetActive(true);
		Image back = backObj.GetComponent<Image>();
		// The authored colour becomes the fade target, and the backdrop starts with the same
		// colour at alpha 0.
		Color backTargetColor = back.color;
		back.color = new Color(backTargetColor.r, backTargetColor.g, backTargetColor.b, 0f);

		titleObj.SetActive(true);
		Transform title = titleObj.transform;
		Image titleDark = title.Find("TitleDark").GetComponent<Image>();
		Image titleLight = title.Find("TitleLight").GetComponent<Image>();
		Image titleBack = title.Find("TitleBack").GetComponent<Image>();
		Vector3 titleTargetPosition = title.localPosition;
		// The title starts 15 units above its resting place and slides back down at the 3.5 s
		// step.
		title.localPosition += 15f * Vector3.up;
		titleLight.color = new Color(1f, 1f, 1f, 0f);
		titleBack.color = new Color(1f, 1f, 1f, 0f);

		// Offsets accumulate while every call is scheduled from now, so the steps fire at 0, 1.5,
		// 3, 3.5, 6 and 7.5 s.
		float time = 0f;

		Utils.DelayedCall(transform, time, () => {
			GameObject confetti = AssetUtils.GetGameObject("Island/ConfettiPS");

			Utils.Destroy(confetti, 20f);

			SoundManager.Instance.FadeBackgroundMusic(0f, 0.3f);

			MasterAudio.PlaySoundAndForget("island_complete", 1f, null, 0.3f);
		});

		time += 1.5f;

		Utils.DelayedCall(transform, time, () => {
			for (int i = 0; i < 30; i++) {
				// Integer Random.Range excludes its upper bound, so one of four variants, 0 to 3,
				// is chosen.
				GameObject fireworks = AssetUtils.GetGameObject(string.Format("Island/Fireworks_{0}", UnityEngine.Random.Range(0, 4)));

				fireworks.transform.parent = transform;

				fireworks.GetComponent<Renderer>().sortingLayerName = backCanvas.sortingLayerName;
				// One sorting order above the back canvas, so the fireworks draw over the
				// backdrop.
				fireworks.GetComponent<Renderer>().sortingOrder = backCanvas.sortingOrder + 1;

				// InverseLerp maps i from 0..29 to 0..1, spreading bursts along a diagonal from
				// (-4, 0) to (4, 10) with ±2 jitter; i = 15 gives about (0.14, 5.17) before
				// jitter.
				float x = UnityEngine.Random.Range(-2f, 2f) + Mathf.Lerp(-4f, 4f, Mathf.InverseLerp(0f, 29f, i));
				float y = UnityEngine.Random.Range(-2f, 2f) + Mathf.Lerp(0f, 10f, Mathf.InverseLerp(0f, 29f, i));

				fireworks.transform.localPosition = new Vector3(x, y);

				// Each burst starts after its own random delay of 0 to 5 s.
				Utils.DelayedCall(transform, 5f * UnityEngine.Random.value, () => {
					fireworks.GetComponent<ParticleSystem>().Play();
				});
			}
		});

		time += 1.5f;

		Utils.DelayedCall(transform, time, () => {
			back.DOColor(backTargetColor, 1f).SetEase(Ease.Linear);
		});

		time += 0.5f;

		Utils.DelayedCall(transform, time, () => {
			title.DOLocalMove(titleTargetPosition, 0.5f).SetEase(Ease.OutSine);
			// The light and back layers fade in only after the 0.5 s slide has finished.
			titleLight.DOColor(Color.white, 0.5f).SetEase(Ease.OutSine).SetDelay(0.5f);
			titleBack.DOColor(Color.white, 0.5f).SetEase(Ease.OutSine).SetDelay(0.5f);
		});

		time += 2.5f;

		Utils.DelayedCall(transform, time, () => {
			titleDark.DOColor(new Color(1f, 1f, 1f, 0f), 0.7f);
			titleLight.DOColor(new Color(1f, 1f, 1f, 0f), 0.7f);
			titleBack.DOColor(new Color(1f, 1f, 1f, 0f), 0.7f);
			// The backdrop begins fading to transparent 1 s after the title layers start fading.
			back.DOColor(new Color(1f, 1f, 1f, 0f), 0.5f).SetEase(Ease.Linear).SetDelay(1f);
		});

		time += 1.5f;

		Utils.DelayedCall(transform, time, () => {
			if (isLastIsland) {
				PlayerPrefs.SetInt("AllDoneMessageShown", 1);

				// Once the island history reaches maxIslandsOnWeb the store-install prompt is
				// shown; otherwise the all-done message is shown.
				if (UserState.CurrentPlayer.islandHistory.Count >= GameConfig.Instance.maxIslandsOnWeb) {
					InstallFromStore.Show();
				} else {
					Message
					.Display("all_done_title", "all_done_content", "ok")
					.SetCloseOnMainBtnClick();
				}

				// Interactions come back here only on the last-island path; the other path passes
				// the reward to MapManager.
				UIManager.Instance.EnableUIInteractions(UIInteractionDisableKey.IslandComplete);
				UIManager.Instance.navigationBar.Show();
			} else {
				MapManager.Instance.MoveToNextIsland(rewardData);
			}

			Utils.Destroy(gameObject, 1f);
		});
	}
}
