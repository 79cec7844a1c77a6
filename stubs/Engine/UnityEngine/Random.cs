// Stand-in for UnityEngine's Random (Unity engine)
namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random s_Random = new System.Random();

		// min inclusive, max exclusive
		public static int Range(int min, int max)
		{
			if (max <= min)
				return min;
			lock (s_Random)
				return s_Random.Next(min, max);
		}

		// min and max inclusive
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		public static float value
		{
			get
			{
				lock (s_Random)
					return (float)(s_Random.Next(0, 16777217) / 16777216.0);
			}
		}
	}
}
