// Stand-in for Unity's engine API: Screen and Camera (no rendering: screen and world points map one to one).
using System.Linq;

namespace UnityEngine
{
	public static class Screen
	{
		const int DefaultWidth = 720, DefaultHeight = 1280;

		public static int width { get; private set; } = DefaultWidth;
		public static int height { get; private set; } = DefaultHeight;
		public static bool fullScreen;
		public static float dpi { get { return 160f; } }

		/// <summary>The host may set the screen size with it (720 x 1280 until then).</summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
			fullScreen = fullscreen;
		}

		internal static void Reset()
		{
			width = DefaultWidth;
			height = DefaultHeight;
		}
	}

	public sealed class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public bool orthographic = true;
		public Color backgroundColor = Color.black;

		/// <summary>The first enabled camera tagged "MainCamera" on an active object; else the first enabled camera.</summary>
		public static Camera main
		{
			get
			{
				Camera[] all = Engine.AllObjects(typeof(Camera), false).Cast<Camera>().Where(c => c.enabled).ToArray();
				return all.FirstOrDefault(c => c.CompareTag("MainCamera")) ?? all.FirstOrDefault();
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return position;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return position;
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z);
		}

		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }
	}
}
