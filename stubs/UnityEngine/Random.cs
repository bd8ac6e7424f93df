// Stand-in for Unity 4's UnityEngine.Random (the engine is not rebuilt here). As in Unity 4 the class can be
// instantiated (`new Random()`); its static members draw from one shared System.Random.
namespace UnityEngine
{
	public sealed class Random
	{
		static System.Random generator = new System.Random();

		public static float value { get { return (float)generator.NextDouble(); } }

		public static float Range(float min, float max)
		{
			return min + (float)generator.NextDouble() * (max - min);
		}

		// Integer form: max is exclusive, as in Unity.
		public static int Range(int min, int max)
		{
			if (max <= min) return min;
			return generator.Next(min, max);
		}
	}
}
