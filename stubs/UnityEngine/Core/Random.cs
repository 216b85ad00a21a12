// Stand-in for UnityEngine.Random: a seedable generator with Unity's ranges (int max exclusive, float max inclusive).
using System;

namespace UnityEngine
{
	public sealed partial class Random
	{
		static readonly object sLock = new object();
		static int sSeed = Environment.TickCount;
		static System.Random sRng = new System.Random(sSeed);

		/// <summary>
		/// Sequences per seed differ from Unity's, whose generator is not System.Random.
		/// </summary>
		public static int seed { get { return sSeed; } set { lock (sLock) { sSeed = value; sRng = new System.Random(value); } } }

		static double Next() { lock (sLock) return sRng.NextDouble(); }

		public static float value { get { lock (sLock) return (float)(sRng.Next(0, 16777217) / 16777216.0); } }
		public static float Range(float min, float max) { return min + (max - min) * value; }
		public static int Range(int min, int max)
		{
			if (min == max) return min;
			lock (sLock) return min < max ? sRng.Next(min, max) : max + 1 + sRng.Next(0, min - max);
		}
	}
}
