/*
 * Advances when a tap ends anywhere. That is either a drop in the touch count since the last
 * frame, or a left mouse release after a press seen during this step.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace M3
{
	public class TapAnywhereStepBehaviour : BaseStepBehaviour 
	{
		int previousTouchCount;
		bool wasMousePressed;

		public override void OnUpdate()
		{
			if(Input.touches.Length < previousTouchCount 
				|| (wasMousePressed && Input.GetMouseButtonUp(0)))
			{
				Game.GetTutorialMgr().NextStep();
			}
			wasMousePressed |= Input.GetMouseButtonDown(0);
			previousTouchCount = Input.touches.Length;
		}
	}
}
