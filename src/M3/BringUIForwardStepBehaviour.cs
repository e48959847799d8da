/*
 * Shows the UI window named uiName when the step starts, and advances the tutorial on the first
 * update.
 */
using UnityEngine;

namespace M3
{
	public class BringUIForwardStepBehaviour : TutorialStepBehaviour 
	{
		public string uiName;

		public override void OnEnter()
		{
			base.OnEnter();
			Game.GetUIMgr().Show(uiName);
		}
		public override void OnUpdate()
		{
			base.OnUpdate();
			Game.GetTutorialMgr().NextStep();
		}
	}
}
