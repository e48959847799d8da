/*
 * Finds the object at objectPath on entry and advances once it is active in the hierarchy, or at
 * once if it was not found.
 */
using UnityEngine;

namespace M3
{
	public class WaitObjectActivateStepBehaviour : TutorialStepBehaviour 
	{
		[TutorialSceneObject] public string objectPath;
		private GameObject targetObject;

		public override void OnEnter()
		{
			base.OnEnter();

			targetObject = FindSceneObject(objectPath);
		}
		public override void OnUpdate()
		{
			if(targetObject == null || targetObject.activeInHierarchy)
			{
				Game.GetTutorialMgr().NextStep();
			}
		}

		public override void OnSkip()
		{
			if(targetObject != null)
			{
				// Skipping activates the object, so the next update advances as long as its
				// parents are active too.
				targetObject.SetActive(true);
			}
			else
			{
				base.OnSkip();
			}
		}
	}
}
