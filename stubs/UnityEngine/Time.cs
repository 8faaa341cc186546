// Stand-in for the engine's Time: simulated, 1/30 s a frame, so runs are repeatable.
namespace UnityEngine
{
	public static class Time
	{
		static float scale = 1f;
		internal static float levelLoadTime;
		public static float time { get; private set; }
		public static float deltaTime { get; private set; } = EngineHost.FrameTime;
		public static float unscaledTime { get; private set; }
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float timeScale { get { return scale; } set { scale = value < 0f ? 0f : value; } }

		internal static void Advance()
		{
			deltaTime = EngineHost.FrameTime * scale;
			time += deltaTime;
			unscaledTime += EngineHost.FrameTime;
		}
	}
}
