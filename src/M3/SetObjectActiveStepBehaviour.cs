/*
 * Activates or deactivates the object at objectPath, ignoring a path that resolves to nothing, and
 * advances the tutorial on the first update.
 */
using UnityEngine;

namespace M3
{
	public class SetObjectActiveStepBehaviour : TutorialStepBehaviour 
	{
		public bool isActive;
		[TutorialSceneObject] public string objectPath;

		public override void OnEnter()
		{
			base.OnEnter();
			GameObject sceneObject = FindSceneObject(objectPath);
			if(sceneObject != null)
			{
				sceneObject.SetActive(isActive);
			}
		}		
		public override void OnUpdate()
		{
			Game.GetTutorialMgr().NextStep();
		}
	}
}
