// Stand-in for Unity's engine API: Screen and Camera (no rendering: screen and world points map one to one).
using System.Linq;

namespace UnityEngine
{
	public static class Screen
	{
		const int DefaultWidth = 720, DefaultHeight = 1280;

		public static int width { get; private set; } = DefaultWidth;
		public static int height { get; private set; } = DefaultHeight;

		/// <summary>The host sets the screen size with it (720 x 1280 until then).</summary>
		public static void SetResolution(int width, int height, bool fullscreen)
		{
			Screen.width = width;
			Screen.height = height;
		}

		internal static void Reset()
		{
			width = DefaultWidth;
			height = DefaultHeight;
		}
	}

	public sealed class Camera : Behaviour
	{
		/// <summary>The first enabled camera tagged "MainCamera" on an active object; else the first enabled camera.</summary>
		public static Camera main
		{
			get
			{
				Camera[] all = Engine.AllObjects(typeof(Camera), false).Cast<Camera>().Where(c => c.enabled).ToArray();
				return all.FirstOrDefault(c => c.gameObject.tag == "MainCamera") ?? all.FirstOrDefault();
			}
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return position;
		}
	}
}
