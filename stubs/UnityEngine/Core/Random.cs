// Stand-in for Unity's engine API: Random.
namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random random = new System.Random();

		/// <summary>A float from 0 to 1, both included.</summary>
		public static float value
		{
			get { return (float)(random.Next(0, 16777217) / 16777216.0); }
		}

		/// <summary>An int from min (included) to max (excluded); min when max is not above min.</summary>
		public static int Range(int min, int max)
		{
			return max > min ? random.Next(min, max) : min;
		}

		/// <summary>A float from min to max, both included.</summary>
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}
	}
}
