using DarkTonic.MasterAudio;

/// <summary>
/// Game-wide sound state kept across scenes, played through MasterAudio: the background music
/// volume and the mixer held while the game waits for a reboot.
/// </summary>
public class SoundManager : Singleton<SoundManager>
{
	/// <summary>
	/// At each boot the music starts at full volume.
	/// </summary>
	public void Init()
	{
		MasterAudio.PlaylistMasterVolume = 1f;
	}

	/// <summary>
	/// Moves the music volume to volume over duration seconds.
	/// </summary>
	public void FadeBackgroundMusic(float volume, float duration)
	{
		MasterAudio.FadePlaylistToVolume(volume, duration);
	}

	/// <summary>
	/// The game is frozen until it reboots: every sound is held where it is.
	/// </summary>
	public void WaitForReboot()
	{
		MasterAudio.PauseMixer();
	}

	/// <summary>
	/// The game starts over from the boot scene: the held sounds are dropped.
	/// </summary>
	public void Reboot()
	{
		MasterAudio.StopMixer();
	}
}
