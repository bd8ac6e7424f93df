// Stand-in for Unity 4's UnityEngine.Time (the engine is not rebuilt here): FrameLoop advances it by a fixed 1/60 s.
namespace UnityEngine
{
	public static class Time
	{
		public static float deltaTime = 1f / 60f;
		public static float time;
	}
}
