/*
 * Confirms leaving the game by showing the loading screen and switching the game state to Menu.
 */
using UnityEngine;

namespace M3
{
	public class UIConfirmExit : UIM3
	{
		public void OnYesClick()
		{
			Game.GetUIMgr().Show("UILoading");
			Game.GetGameStateMgr().SetNextState("Menu");
		}
	}
}
