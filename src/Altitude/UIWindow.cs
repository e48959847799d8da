using UnityEngine;

namespace Altitude.Game
{
	/// <summary>
	/// Base of every screen. UIMgr finds a window by its GameObject name, shows and hides it, and
	/// tells it when it gains and loses the top of the window stack.
	/// </summary>
	public class UIWindow : MonoBehaviour
	{
		public virtual void Awake()
		{
		}

		public virtual void Start()
		{
		}

		public virtual void OnDestroy()
		{
		}

		/// <summary>
		/// The window became the top one: it was shown, or the window above it was hidden.
		/// </summary>
		public virtual void OnGainFocus()
		{
		}

		/// <summary>
		/// Another window was shown above this one, or this one was hidden from the top.
		/// </summary>
		public virtual void OnLoseFocus()
		{
		}

		/// <summary>
		/// Sent after OnGainFocus each time the window is shown.
		/// </summary>
		public virtual void OnShowFinished()
		{
		}
	}
}
