/*
 * Facebook login gate: Continue shows the loading screen and starts a login, and Maybe Later skips
 * the login. Either path closes the gate and runs the tutorial check, except after a failed login,
 * which only hides the loading screen.
 */
using Facebook;
using UnityEngine;
using UnityEngine.UI;

namespace M3
{
	public class UIFBGate : UIM3
	{
		public void OnContinueClick()
		{
			Game.GetUIMgr().Show("UILoading");
			FacebookSocial.Login( OnLogin );
		}

		public void OnMaybeLaterClick()
		{
			Proceed();
		}

		private void OnLogin(bool isSuccess)
		{
			Game.GetUIMgr().Hide("UILoading");

			if(!isSuccess)
				return;

			Proceed();
		}

		private void Proceed()
		{
			Game.GetUIMgr().Hide("UIFBGate");
			GameFlow.TutorialCheck();
		}
	}
}
