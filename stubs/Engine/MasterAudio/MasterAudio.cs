// Stand-in for Master Audio (DarkTonic.MasterAudio): records the sounds asked for
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
	public class MasterAudio : MonoBehaviour
	{
		/// <summary>Stand-in only: names of the sound groups asked for, in order.</summary>
		public static readonly List<string> PlayedSounds = new List<string>();

		static MasterAudio()
		{
			PlayerLoop.Resetting += () => PlayedSounds.Clear();
		}

		public static bool PlaySoundAndForget(string sType, float volumePercentage = 1, float? pitch = null, float delaySoundTime = 0, string variationName = null)
		{
			PlayedSounds.Add(sType);
			Debug.Log("[MasterAudio] play " + sType);
			return true;
		}
	}
}
