using UnityEngine;
using DG.Tweening;

/// <summary>
/// Game-wide sound state kept across scenes: the background music volume (0 to 1) and whether
/// sound is held while the game waits for a reboot. The sound groups themselves play through
/// MasterAudio.
/// </summary>
public class SoundManager : Singleton<SoundManager>
{
	public float BackgroundMusicVolume { get; private set; }
	public bool IsWaitingForReboot { get; private set; }

	private Tweener musicFade;

	public void Init()
	{
		BackgroundMusicVolume = 1f;
		IsWaitingForReboot = false;
	}

	/// <summary>
	/// Moves the music volume to volume over duration seconds of game time.
	/// </summary>
	public void FadeBackgroundMusic(float volume, float duration)
	{
		if (musicFade != null)
			musicFade.Kill();
		musicFade = DOTween.To(() => BackgroundMusicVolume, v => BackgroundMusicVolume = v, volume, duration);
	}

	/// <summary>
	/// The game is frozen until it reboots: sound is held and fades stop where they are.
	/// </summary>
	public void WaitForReboot()
	{
		IsWaitingForReboot = true;
		if (musicFade != null)
			musicFade.Kill();
	}

	/// <summary>
	/// The game starts over from the boot scene with the music at full volume.
	/// </summary>
	public void Reboot()
	{
		if (musicFade != null)
			musicFade.Kill();
		musicFade = null;
		Init();
	}
}
