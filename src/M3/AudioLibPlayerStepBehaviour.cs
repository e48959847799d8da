/*
 * Plays the sound stored under audioLibKey when the step starts, then advances the tutorial on the
 * first update.
 */
using UnityEngine;

namespace M3
{
	public class AudioLibPlayerStepBehaviour : TutorialStepBehaviour 
	{
		public string audioLibKey;

		public override void OnEnter()
		{
			base.OnEnter();
			AudioLibPlayer.Play(audioLibKey);
		}
		public override void OnUpdate()
		{
			base.OnUpdate();
			Game.GetTutorialMgr().NextStep();
		}
	}
}
