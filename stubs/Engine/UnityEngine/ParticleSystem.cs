// Stand-in for Unity's ParticleSystem (pre-5.5 properties): alive for its duration after Play
namespace UnityEngine
{
	public class ParticleSystem : Component
	{
		public struct Burst
		{
			public float time;
			public short minCount;
			public short maxCount;

			public Burst(float _time, short _count)
			{
				time = _time;
				minCount = _count;
				maxCount = _count;
			}
		}

		public struct EmissionModule
		{
			private readonly ParticleSystem m_system;

			internal EmissionModule(ParticleSystem system)
			{
				m_system = system;
			}

			public void SetBursts(Burst[] bursts)
			{
				m_system.m_bursts = (Burst[])bursts.Clone();
			}
		}

		public float duration = 5f;
		public float startSize = 1f;
		public bool playOnAwake = true;

		private Burst[] m_bursts = new Burst[0];

		// Time.time when it last started playing; NaN before the first start.
		private float m_startTime = float.NaN;
		private bool m_stopped;

		public EmissionModule emission {
			get { return new EmissionModule(this); }
		}

		public void Play()
		{
			m_startTime = Time.time;
			m_stopped = false;
		}

		public void Stop()
		{
			m_stopped = true;
		}

		public bool IsAlive()
		{
			// A system that plays on awake starts when it is first looked at.
			if (float.IsNaN(m_startTime) && playOnAwake) {
				Play();
			}
			return !m_stopped && !float.IsNaN(m_startTime) && Time.time - m_startTime < duration;
		}
	}
}
