/*
 * Sets the interactible, raycast-blocking and ignore-parent flags on the CanvasGroup found at
 * canvasGroupPath, then advances on the first update. A missing object or component leaves
 * everything unchanged, but the step still advances.
 */
using UnityEngine;

namespace M3
{
	public class CanvasGroupStepBehaviour : TutorialStepBehaviour 
	{
		public bool interactible;
		public bool blocksRaycasts;
		public bool ignoreParentGroups;
		[TutorialSceneObject] public string canvasGroupPath;

		public override void OnEnter()
		{
			base.OnEnter();

			GameObject canvasGroupGO = FindSceneObject(canvasGroupPath);
			if(null == canvasGroupGO)
			{
				return;
			}

			CanvasGroup canvasGroup = canvasGroupGO.GetComponent<CanvasGroup>();
			if(null == canvasGroup)
			{
				return;
			}

			canvasGroup.interactable = interactible;
			canvasGroup.blocksRaycasts = blocksRaycasts;
			canvasGroup.ignoreParentGroups = ignoreParentGroups;
		}

		public override void OnUpdate()
		{
			Game.GetTutorialMgr().NextStep();
		}
	}
}
