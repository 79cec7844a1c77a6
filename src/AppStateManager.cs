/*
 * Decides what to do when the app comes back from the background. When the app pauses,
 * OnApplicationPause records the real-time clock. When it resumes, OnResume compares the elapsed
 * time with a 300-second limit, first on the device and then against the server clock after a
 * ping, and either calls Reboot or carries on. Reboot and WaitForReboot share waitingForReboot and
 * Time.timeScale. WaitForReboot freezes the game, and Reboot undoes that and reloads the "boot"
 * scene.
 */
using DarkTonic.MasterAudio;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class AppStateManager : Singleton<AppStateManager>
{
	private void OnApplicationPause(bool pause)
	{
		Debug.Log(string.Concat(new object[]
		{
			"PAUSE CHANGED ",
			pause,
			", ",
			this.sessionEndTimestamp,
			", ",
			Time.realtimeSinceStartup
		}));
		if (pause)
		{
			this.sessionEndTimestamp = Time.realtimeSinceStartup;
		}
		else
		{
			this.OnResume();
		}
	}

	private void OnApplicationFocus(bool focusStatus)
	{
	}

	public void Init()
	{
	}

	private void OnResume()
	{
		Debug.Log("TIME PASSED SINCE sessionEndTimestamp " + (Time.realtimeSinceStartup - this.sessionEndTimestamp));
		if (this.rebootOnResume)
		{
			// Uses unscaled real time, so it still counts while the game is frozen. For example,
			// pausing at 100 s and resuming at 450 s gives 350 > 300, which reboots.
			if (Time.realtimeSinceStartup - this.sessionEndTimestamp > 300f)
			{
				this.Reboot();
			}
			else if (this.IsInBootScreen)
			{
				// On the boot screen, a ping is sent only once boot has reached
				// ServerReadyToConnect or a later state in the enum order.
				if (BootManager.Instance.bootState >= BootManager.BootState.ServerReadyToConnect)
				{
					Singleton<NetworkManager>.Instance.PingServer(null);
				}
			}
			else
			{
				UIManager.Instance.ShowOverlayUI(false);
				// The delayed call and the ping callback share this flag. The overlay appears only
				// if no ping reply has come within 2 s, and only the first reply acts.
				bool isWaitingForPing = true;
				DOVirtual.DelayedCall(2f, delegate()
				{
					if (isWaitingForPing)
					{
						UIManager.Instance.ShowOverlayUI(true);
					}
				}, true).SetUpdate(false);
				Singleton<NetworkManager>.Instance.PingServer(delegate(NetworkResponse response)
				{
					if (isWaitingForPing)
					{
						isWaitingForPing = false;
						Debug.Log("TIME PASSED SINCE lastActiveTime " + (GameState.Instance.EstimatedServerTime - UserState.CurrentPlayer.lastActiveTime));
						// Compares server-side time with the player's last activity. Unlike the
						// device check, this uses >=, so exactly 300 also reboots.
						if (GameState.Instance.EstimatedServerTime - UserState.CurrentPlayer.lastActiveTime >= 300)
						{
							this.Reboot();
						}
						else
						{
							UIManager.Instance.HideOverlayUI();
						}
					}
				});
			}
		}
		// Re-schedules the 86400-second (24 h) reminder on every resume.
		Singleton<PushNotifications>.Instance.ScheduleNotification(PushNotifications.COME_BACK_24H_ID, "Your island needs you", "Come back and build it!", 86400);
		// Re-arms the resume check even if something turned it off before the pause.
		this.rebootOnResume = true;
	}

	public void Reboot()
	{
		DOTween.KillAll(false);
		this.waitingForReboot = false;
		// Undoes the freeze set by WaitForReboot, so the boot scene runs at normal speed.
		Time.timeScale = 1f;
		SceneManager.LoadScene("boot");
		Singleton<SoundManager>.Instance.Reboot();
	}

	public bool IsInBootScreen
	{
		get
		{
			return SceneManager.GetActiveScene().name == "boot";
		}
	}

	public void WaitForReboot()
	{
		this.waitingForReboot = true;
		Time.timeScale = 0f;
		Singleton<SoundManager>.Instance.WaitForReboot();
	}

	private float sessionEndTimestamp;

	public bool waitingForReboot;

	public bool rebootOnResume = true;
}
