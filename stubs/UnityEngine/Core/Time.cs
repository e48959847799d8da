// Stand-in for Unity's engine API: Time, following the real clock (Engine.Skip moves it forward).
namespace UnityEngine
{
	public static class Time
	{
		static float scale = 1f;

		/// <summary>Scaled seconds since the start, as of this frame.</summary>
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static int frameCount { get; private set; }

		public static float timeScale
		{
			get { return scale; }
			set { scale = value; }
		}

		/// <summary>Real seconds since the start (or the last Engine.Reset), between frames too.</summary>
		public static float realtimeSinceStartup
		{
			get { return Engine.Now; }
		}

		internal static void BeginFrame(float realDelta)
		{
			frameCount++;
			deltaTime = realDelta * scale;
			time += deltaTime;
		}

		internal static void Reset()
		{
			time = deltaTime = 0f;
			frameCount = 0;
			scale = 1f;
		}
	}
}
