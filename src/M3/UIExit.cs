/*
 * Quits the application when the exit handler is called.
 */
using UnityEngine;

namespace M3
{
	public class UIExit : UIM3 
	{
		public void		OnExitClick()
		{
			Application.Quit();
		}
	}
}
