// Stand-in for Unity's engine API: Application (platform, URLs, quitting, scene loading, log callback).
using System;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16,
		WebGLPlayer = 17
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		/// <summary>Every Debug message, as in Unity (cleared by Engine.Reset).</summary>
		public static event LogCallback logMessageReceived;

		public static int loadedLevel { get; private set; }
		public static string loadedLevelName { get; private set; } = "";
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isMobilePlatform { get { return false; } }
		public static string unityVersion { get { return "5.3.4f1"; } }
		public static string version = "1.0";
		public static string productName = "Game";
		public static string companyName = "Company";
		public static int targetFrameRate = -1;
		public static bool runInBackground;

		/// <summary>The platform the game believes it runs on; the host may change it (WindowsPlayer until then).</summary>
		public static RuntimePlatform platform = RuntimePlatform.WindowsPlayer;

		public static string persistentDataPath { get { return Engine.PersistentDataPath; } }
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static string streamingAssetsPath { get { return System.IO.Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
		public static string temporaryCachePath { get { return System.IO.Path.GetTempPath(); } }

		/// <summary>No browser: the URL is logged and kept in Engine.OpenedUrls.</summary>
		public static void OpenURL(string url)
		{
			Debug.Log("OpenURL: " + url);
			Engine.OpenedUrls.Add(url);
		}

		/// <summary>Ends the host loop (Engine.QuitRequested) and saves PlayerPrefs, as quitting does.</summary>
		public static void Quit()
		{
			Engine.QuitRequested = true;
			PlayerPrefs.Save();
		}

		public static void LoadLevel(string name) { Engine.RequestLoad(name, -1); }
		public static void LoadLevel(int index) { Engine.RequestLoad(null, index); }
		public static AsyncOperation LoadLevelAsync(string name) { return Engine.RequestLoad(name, -1); }
		public static AsyncOperation LoadLevelAsync(int index) { return Engine.RequestLoad(null, index); }

		internal static void SetLoaded(int index, string name)
		{
			loadedLevel = index;
			loadedLevelName = name;
		}

		internal static void RaiseLog(string text, LogType type)
		{
			logMessageReceived?.Invoke(text, "", type);
		}

		internal static void Reset()
		{
			loadedLevel = 0;
			loadedLevelName = "";
			logMessageReceived = null;
			platform = RuntimePlatform.WindowsPlayer;
		}
	}
}
