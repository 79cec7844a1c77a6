/*
 * Drives a Spine character's idle loop and its mood animations. Idle plays the idle clip once and
 * listens for its Complete event. UpdateIdleAnimation then queues an optional wave or blink and
 * another idle clip, and listens again, so the loop keeps itself going. Happy and Sad change the
 * idle clip and the wave and blink flags and restart the loop. HappyLong queues two happy clips
 * and a blink, then switches back to the happy idle. Upgraded makes waves come more often.
 */
using System;
using Spine.Unity;
using UnityEngine;

[Serializable]
public class UpgradeSpriteInfo
{
	public string name;
	public int minLevel;
	public int maxLevel;
	public float beamOffsetX;
	public bool primary;
	public GameObject upgradeGameObject;
}

public class Worshipper : MonoBehaviour
{
	private SkeletonAnimation skeletonAnimation;

	private float nextWaveTime;

	private string idleAnimation;


	private bool idle;

	private bool upgraded;

	public bool playSounds;

	private Action<string> animationCompleteCallback;

	private bool waveWhenIdle = true;

	private bool blinkWhenIdle = true;

	public Action<string> AnimationCompleteCallback
	{
		get
		{
			return this.animationCompleteCallback;
		}
		set
		{
			this.animationCompleteCallback = value;
		}
	}

	private void Awake()
	{
		this.skeletonAnimation = base.GetComponent<SkeletonAnimation>();
		this.idleAnimation = "idle";
	}

	private void Start()
	{
		this.Idle();
	}

	public void Idle()
	{
		this.idle = true;
		this.skeletonAnimation.state.SetAnimation(0, this.idleAnimation, false).Complete += this.UpdateIdleAnimation;
		// The first wave is due 8–12 s from now, or within 1 s once upgraded.
		this.nextWaveTime = Time.time + ((!this.upgraded) ? UnityEngine.Random.Range(8f, 12f) : UnityEngine.Random.value);
	}

	public void Upgraded()
	{
		this.upgraded = true;
	}

	private void UpdateIdleAnimation(Spine.AnimationState state, int trackIndex, int loopCount)
	{
		if (this.idle)
		{
			// A due wave takes priority over a blink. When no wave is due, a blink has a 50%
			// chance.
			if (this.waveWhenIdle && this.nextWaveTime < Time.time)
			{
				// Once upgraded, the next wave follows after a fixed 3 s instead of 8–12 s.
				float waveDelay = (!this.upgraded) ? UnityEngine.Random.Range(8f, 12f) : 3f;
				this.nextWaveTime = Time.time + waveDelay;
				this.skeletonAnimation.state.AddAnimation(0, "wave", false, 0f);
				if (this.playSounds)
				{
					DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("island_follower_wave", 1f, null, 0f, null);
				}
			}
			else if (this.blinkWhenIdle && UnityEngine.Random.value < 0.5f)
			{
				this.skeletonAnimation.state.AddAnimation(0, "blink", false, 0f);
			}
			// Each queued idle clip gets its own handler, which continues the loop when it
			// completes.
			this.skeletonAnimation.state.AddAnimation(0, this.idleAnimation, false, 0f).Complete += this.UpdateIdleAnimation;
			if (this.animationCompleteCallback != null)
			{
				// Passes the name of the animation currently playing on the skeleton.
				this.animationCompleteCallback(this.skeletonAnimation.AnimationName);
			}
		}
	}

	public void HappyLong()
	{
		this.skeletonAnimation.state.SetAnimation(0, "happy", false);
		this.skeletonAnimation.state.AddAnimation(0, "happy", false, 0f);
		// Only completion of the final blink returns to idle, after both happy clips have played.
		this.skeletonAnimation.state.AddAnimation(0, "blink", false, 0f).Complete += delegate(Spine.AnimationState state, int trackIndex, int loopCount)
		{
			this.idleAnimation = "idle";
			this.waveWhenIdle = true;
			this.blinkWhenIdle = true;
			this.Idle();
		};
		DarkTonic.MasterAudio.MasterAudio.PlaySoundAndForget("island_follower_cheer", 1f, null, 0f, null);
	}

	public void Happy()
	{
		this.idleAnimation = "idle";
		this.waveWhenIdle = true;
		this.blinkWhenIdle = true;
		this.Idle();
	}

	public void Sad()
	{
		this.idleAnimation = "sad loop";
		this.waveWhenIdle = false;
		this.blinkWhenIdle = false;
		this.Idle();
	}

	public bool WaveWhenIdle
	{
		get
		{
			return this.waveWhenIdle;
		}
		set
		{
			this.waveWhenIdle = value;
		}
	}
}
