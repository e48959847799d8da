/*
 * Cheat menu window that holds references to a button prefab and a scroll view and adds no
 * behaviour here.
 */
using UnityEngine;
using UnityEngine.UI;

namespace M3
{
	public class UICheat : UIM3 
	{
		public GameObject		cheatButtonPrefab;
		public ScrollRect		scrollRect;		
	}
}
