/*
 * On entry, shows the window named by windowName of the tutorial returned by GetTutorial, then
 * advances the tutorial on the first update.
 */
using UnityEngine;

namespace M3
{
	public class BringTutorialForwardStepBehaviour : TutorialStepBehaviour 
	{
		public override void OnEnter()
		{
			base.OnEnter();
			Game.GetUIMgr().Show(GetTutorial().windowName);
		}
		public override void OnUpdate()
		{
			base.OnUpdate();
			Game.GetTutorialMgr().NextStep();
		}
	}
}
