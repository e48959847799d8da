/*
 * Sets the scene's gem picker enabled or disabled from isEnabled, skipping it when none exists,
 * and advances on the first update.
 */
using UnityEngine;

namespace M3
{
	public class SetGemPickerEnabledStepBehaviour : TutorialStepBehaviour 
	{
		public bool isEnabled;

		GemPicker gemPicker;

		public override void OnEnter()
		{
			base.OnEnter();

			gemPicker = GameObject.FindObjectOfType<GemPicker>();
			if(null != gemPicker)
			{
				gemPicker.enabled = isEnabled;
			}
		}
		public override void OnUpdate()
		{
			Game.GetTutorialMgr().NextStep();
		}
	}
}
