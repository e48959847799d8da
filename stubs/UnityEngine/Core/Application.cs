// Stand-in for Unity's engine API: Application (platform, URLs, quitting, scene loading).
namespace UnityEngine
{
	public enum RuntimePlatform
	{
		WindowsPlayer = 2,
		IPhonePlayer = 8,
		Android = 11
	}

	public static class Application
	{
		public static int loadedLevel { get; private set; }
		public static string loadedLevelName { get; private set; } = "";
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }

		/// <summary>The platform the game believes it runs on; the host may change it (WindowsPlayer until then).</summary>
		public static RuntimePlatform platform = RuntimePlatform.WindowsPlayer;

		public static string persistentDataPath { get { return Engine.PersistentDataPath; } }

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

		internal static void Reset()
		{
			loadedLevel = 0;
			loadedLevelName = "";
			platform = RuntimePlatform.WindowsPlayer;
		}
	}
}
