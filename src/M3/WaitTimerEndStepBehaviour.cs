/*
 * Waits for the scene's TimeTracker to report that time is up, then advances; the handler is
 * attached on entry and detached on exit. Skipping forces the tracker to end, or advances directly
 * when there is no tracker.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace M3
{
	public class WaitTimerEndStepBehaviour : BaseStepBehaviour 
	{
		TimeTracker timeTracker;

		public override void OnEnter()
		{
			base.OnEnter();
			timeTracker = GameObject.FindObjectOfType<TimeTracker>();
			if(timeTracker != null)
			{
				timeTracker.OnTimeIsUp += OnTimeIsUp;
			}
		}

		public override void OnExit()
		{
			if(timeTracker != null)
			{
				timeTracker.OnTimeIsUp -= OnTimeIsUp;
			}
			base.OnExit();
		}

		public override void OnSkip()
		{
			if(timeTracker != null)
			{
				timeTracker.ForceEnd();	
			}
			else
			{
				Game.GetTutorialMgr().NextStep();
			}
		}

		void OnTimeIsUp()
		{
			Game.GetTutorialMgr().NextStep();
		}
	}
}
