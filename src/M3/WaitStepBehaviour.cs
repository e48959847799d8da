/*
 * Creates a counter for waitTime seconds on entry, feeds it each frame's delta time, and advances
 * the tutorial once it reports ready.
 */
using UnityEngine;
using Altitude.Game;

namespace M3
{
	/// <summary>
	/// Base step that advances after waitTime seconds.
	/// </summary>
	public class WaitStepBehaviour : BaseStepBehaviour 
	{
		public float waitTime;

		private Counter waitCounter;

		public override void OnEnter()
		{
			base.OnEnter();
			// Recreated on every entry, so a repeated step waits the full time again.
			waitCounter = new Counter(waitTime);
		}

		public override void OnUpdate()
		{
			base.OnUpdate();

			waitCounter.Update(Time.deltaTime);
			if(waitCounter.IsReady())
			{
				Game.GetTutorialMgr().NextStep();
			}
		}
	}
}
