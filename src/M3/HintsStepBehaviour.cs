/*
 * Turns the gem grid's hints on or off from hintsEnabled, doing nothing if no grid exists, and
 * advances on the first update.
 */
using UnityEngine;

namespace M3
{
	public class HintsStepBehaviour : TutorialStepBehaviour 
	{
		public bool hintsEnabled;

		public override void OnEnter()
		{
			GemGrid gemGrid = GameObject.FindObjectOfType<GemGrid>();
			
			if(null == gemGrid)
			{
				return;
			}
			
			gemGrid.hintsEnabled = hintsEnabled;
		}
		public override void OnUpdate()
		{
			Game.GetTutorialMgr().NextStep();
		}
	}
}
