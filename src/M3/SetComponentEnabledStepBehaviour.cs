/*
 * Enables or disables the component whose type name is componentName on the object at objectPath,
 * then advances on the first update.
 */
using UnityEngine;

namespace M3
{
	public class SetComponentEnabledStepBehaviour : TutorialStepBehaviour 
	{
		public bool isEnabled;
		public string componentName;
		[TutorialSceneObject] public string objectPath;

		public override void OnEnter()
		{
			base.OnEnter();

			GameObject targetObject = FindSceneObject(objectPath);
			if(null == targetObject)
			{
				return;
			}

			// The result of the string lookup is cast with as, so a name that matches nothing, or
			// a component that is not a MonoBehaviour, turns the step into a no-op.
			MonoBehaviour targetComponent = targetObject.GetComponent(componentName) as MonoBehaviour;
			if(null == targetComponent)
			{
				return;
			}

			targetComponent.enabled = isEnabled;
		}
		public override void OnUpdate()
		{
			Game.GetTutorialMgr().NextStep();
		}
	}
}
