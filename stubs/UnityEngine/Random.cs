// Stand-in for Unity's Random (engine, not rebuilt): a seedable generator with Unity's ranges.
namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_Rng = new System.Random();

		// In [0, 1], both ends included.
		public static float value { get { return (float)(s_Rng.Next(0x1000001) / (double)0x1000000); } }

		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// max is excluded; with max below min the result lies in (max, min].
		public static int Range(int min, int max)
		{
			if (min == max)
				return min;
			if (min < max)
				return min + (int)((long)s_Rng.Next() % ((long)max - min));
			return min - (int)((long)s_Rng.Next() % ((long)min - max));
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				Vector3 v;
				do {
					v = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
				} while (v.sqrMagnitude > 1f);
				return v;
			}
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				Vector3 v;
				do {
					v = insideUnitSphere;
				} while (v.sqrMagnitude < 1E-04f);
				return v.normalized;
			}
		}
	}
}
