/*
 * Sets the enabled state of the scene's TimeTracker from isEnabled, logs the tracker and its new
 * state, and advances on the first update.
 */
using UnityEngine;

namespace M3
{
	public class SetTimeTrackerEnabledStepBehaviour : TutorialStepBehaviour 
	{
		public bool isEnabled;

		public override void OnEnter()
		{
			base.OnEnter();
			TimeTracker timeTracker = GameObject.FindObjectOfType<TimeTracker>();
			timeTracker.enabled = isEnabled;
			Debug.Log(string.Format("SetTimeTrackerEnabled: {0}, {1}", timeTracker, timeTracker.enabled));
		}
		public override void OnUpdate()
		{
			Game.GetTutorialMgr().NextStep();
		}
	}
}
