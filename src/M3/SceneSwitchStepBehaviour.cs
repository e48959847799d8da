/*
 * Requests game state stateName, waits for the scene to finish loading, then waits waitTime more
 * seconds. After that it shows the current tutorial's window and advances. The post-load handler
 * unsubscribes itself and creates the wait counter, so OnUpdate returns early until that handler
 * has run.
 */
using UnityEngine;
using Altitude.Game;

namespace M3
{
	public class SceneSwitchStepBehaviour : TutorialStepBehaviour 
	{
		public string stateName;
		public float waitTime;
		
		private Counter waitCounter;
		private bool isLoadingComplete;

		public override void OnEnter()
		{
			base.OnEnter();
			// Subscribing before requesting the state change means the post-load event cannot be
			// raised before the handler is attached.
			Game.GetSceneMgr().OnScenePostLoad += OnScenePostLoad;
			Game.GetGameStateMgr().SetNextState(stateName);
		}

		public override void OnUpdate()
		{
			base.OnUpdate();

			if(!isLoadingComplete)
			{
				return;
			}

			waitCounter.Update(Time.deltaTime);
			if(!waitCounter.IsReady())
			{
				return;
			}

			Tutorial currentTutorial = Game.GetTutorialMgr().GetCurrentTutorial();
			Game.GetUIMgr().Show(currentTutorial.windowName);
			Game.GetTutorialMgr().NextStep();
		}

		private void OnScenePostLoad()
		{
			Game.GetSceneMgr().OnScenePostLoad -= OnScenePostLoad;
			isLoadingComplete = true;
			waitCounter = new Counter(waitTime);
		}
	}
}
