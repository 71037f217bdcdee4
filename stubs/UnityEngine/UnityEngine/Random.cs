// Stand-in for the Unity engine: Random.
namespace UnityEngine
{
	public static class Random
	{
		private static readonly System.Random s_Random = new System.Random();

		/// <summary>0..1, both inclusive.</summary>
		public static float value => (float)(s_Random.Next(0, 16777217) / 16777216.0);

		/// <summary>min..max, both inclusive.</summary>
		public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

		/// <summary>min..max-1; min when max is not above min.</summary>
		public static int Range(int minInclusive, int maxExclusive) =>
			maxExclusive > minInclusive ? s_Random.Next(minInclusive, maxExclusive) : minInclusive;
	}
}
