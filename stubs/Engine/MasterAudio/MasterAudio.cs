// Stand-in for Master Audio (DarkTonic.MasterAudio): records the sounds and mixer changes asked for
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public class MasterAudio : MonoBehaviour
	{
		/// <summary>Stand-in only: names of the sound groups asked for, in order.</summary>
		public static readonly List<string> PlayedSounds = new List<string>();

		static MasterAudio s_Instance;

		static MasterAudio()
		{
			PlayerLoop.Resetting += () => { PlayedSounds.Clear(); PlaylistMasterVolume = 1f; s_Instance = null; };
		}

		// As the library: the first MasterAudio stays, a later copy destroys its object.
		void Awake()
		{
			if (s_Instance != null && s_Instance != this) {
				Destroy(gameObject);
				return;
			}
			s_Instance = this;
		}

		/// <summary>Volume of the music playlists, 0 to 1.</summary>
		public static float PlaylistMasterVolume { get; set; } = 1f;

		public static void FadePlaylistToVolume(float targetVolume, float fadeTime)
		{
			Debug.Log("[MasterAudio] music fades to " + targetVolume + " in " + fadeTime + " s");
			DOTween.To(() => PlaylistMasterVolume, v => PlaylistMasterVolume = v, targetVolume, fadeTime);
		}

		public static void PauseMixer()
		{
			Debug.Log("[MasterAudio] mixer paused");
		}

		public static void StopMixer()
		{
			Debug.Log("[MasterAudio] mixer stopped");
		}

		public static bool PlaySoundAndForget(string sType, float volumePercentage = 1, float? pitch = null, float delaySoundTime = 0, string variationName = null)
		{
			PlayedSounds.Add(sType);
			Debug.Log("[MasterAudio] play " + sType);
			return true;
		}
	}
}
