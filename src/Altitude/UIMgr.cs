using System.Collections.Generic;
using UnityEngine;

namespace Altitude.Game
{
	/// <summary>
	/// Shows and hides the UIWindow objects of the loaded scenes by GameObject name, keeping the
	/// shown ones as a stack whose top has the focus.
	/// </summary>
	public class UIMgr
	{
		List<UIWindow> windows = new List<UIWindow>();
		List<UIWindow> shown = new List<UIWindow>();

		/// <summary>
		/// Rescans the live windows, inactive ones too; the active ones become the shown stack, in
		/// scan order.
		/// </summary>
		public void RefreshUIList()
		{
			Scan();
			shown.Clear();
			foreach (UIWindow window in windows)
			{
				if (window.gameObject.activeSelf)
				{
					shown.Add(window);
				}
			}
		}

		/// <summary>
		/// Activates the window and puts it on top (brought forward when already shown): the old
		/// top gets OnLoseFocus, then the window gets OnGainFocus and OnShowFinished.
		/// </summary>
		public void Show(string name)
		{
			UIWindow window = Find(name);
			if (window == null)
			{
				Util.LogWarning("UIMgr: no window named {0}", name);
				return;
			}

			UIWindow top = GetTop();
			shown.Remove(window);
			shown.Add(window);

			if (top != null && top != window)
			{
				top.OnLoseFocus();
			}

			window.gameObject.SetActive(true);
			window.OnGainFocus();
			window.OnShowFinished();
		}

		/// <summary>
		/// Deactivates the window. When it was the top one it gets OnLoseFocus and the window below
		/// gets OnGainFocus.
		/// </summary>
		public void Hide(string name)
		{
			UIWindow window = Find(name);
			if (window == null)
			{
				return;
			}

			bool wasTop = window == GetTop();
			shown.Remove(window);

			if (wasTop)
			{
				window.OnLoseFocus();
			}

			window.gameObject.SetActive(false);

			UIWindow top = GetTop();
			if (wasTop && top != null)
			{
				top.OnGainFocus();
			}
		}

		/// <summary>
		/// Deactivates every shown window; the top one gets OnLoseFocus first.
		/// </summary>
		public void HideAllUI()
		{
			UIWindow top = GetTop();
			List<UIWindow> hidden = new List<UIWindow>(shown);
			shown.Clear();

			if (top != null)
			{
				top.OnLoseFocus();
			}

			foreach (UIWindow window in hidden)
			{
				if (window != null)
				{
					window.gameObject.SetActive(false);
				}
			}
		}

		/// <summary>
		/// A name not in the list makes a rescan, so windows built after the last scan are found.
		/// </summary>
		UIWindow Find(string name)
		{
			UIWindow window = windows.Find(w => w != null && w.gameObject.name == name);
			if (window == null)
			{
				Scan();
				window = windows.Find(w => w.gameObject.name == name);
			}
			return window;
		}

		void Scan()
		{
			windows = new List<UIWindow>(Resources.FindObjectsOfTypeAll<UIWindow>());
		}

		/// <summary>
		/// Destroyed windows drop out of the stack here.
		/// </summary>
		UIWindow GetTop()
		{
			shown.RemoveAll(w => w == null);
			return shown.Count > 0 ? shown[shown.Count - 1] : null;
		}
	}
}
