// Stand-in for Unity's UnityEngine.Random (engine not rebuilt): pseudo-random numbers, seeded afresh at each start.
namespace UnityEngine
{
	public static class Random
	{
		private static System.Random s_Random = new System.Random();

		public static float value
		{
			get { return (float)s_Random.NextDouble(); }
		}

		public static float Range(float aMin, float aMax)
		{
			return aMin + (aMax - aMin) * value;
		}

		public static int Range(int aMin, int aMax)
		{
			return aMax <= aMin ? aMin : s_Random.Next(aMin, aMax);
		}
	}
}
