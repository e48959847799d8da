/*
 * Shows or hides the scene's SlicedOverlay according to isActive. When rectToCopyPath resolves and
 * the overlay has a slice center, it copies that rect's offsets onto the slice center. The
 * tutorial advances on the first update whether or not an overlay was found.
 */
using UnityEngine;

namespace M3
{
	public class OverlayStepBehaviour : TutorialStepBehaviour 
	{
		public bool isActive;
		[TutorialSceneObject] public string rectToCopyPath;

		public override void OnEnter()
		{
			base.OnEnter();

			SlicedOverlay overlay = GameObject.FindObjectOfType<SlicedOverlay>();
			if(null == overlay)
			{
				return;
			}
			overlay.gameObject.SetActive(isActive);

			GameObject rectToCopyGO = FindSceneObject(rectToCopyPath);
			if(null == rectToCopyGO || null == overlay.sliceCenter)
			{
				return;
			}

			RectTransform rectToCopy = (RectTransform)rectToCopyGO.transform;
			RectTransform sliceCenter = overlay.sliceCenter;
			// Only offsetMin and offsetMax are copied; the slice center's anchors and pivot stay
			// as they are.
			sliceCenter.offsetMin = rectToCopy.offsetMin;
			sliceCenter.offsetMax = rectToCopy.offsetMax;
		}
		public override void OnUpdate()
		{
			base.OnUpdate();
			Game.GetTutorialMgr().NextStep();
		}
	}
}
