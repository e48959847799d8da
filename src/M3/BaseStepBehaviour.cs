/*
 * Base step that shows a scene group and a text label. On entry it looks up both by path,
 * activates the group and writes tutorialText into the label's Text component. On exit it
 * deactivates the group again. If either path resolves to nothing, or the object has no Text, that
 * part is skipped.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace M3
{
	public class BaseStepBehaviour : TutorialStepBehaviour
	{
		[TutorialSceneObject] public string groupPath;
		public string tutorialText;
		[TutorialSceneObject] public string tutorialTextPath;

		/// <summary>
		/// Kept from OnEnter so OnExit deactivates the same group it activated.
		/// </summary>
		private GameObject group;
		private Text text;

		public override void OnEnter()
		{
			base.OnEnter();

			group = FindSceneObject(groupPath);
			
			// Tutorial Text
			GameObject textSceneObject = FindSceneObject(tutorialTextPath);
			if(textSceneObject != null)
			{
				text = textSceneObject.GetComponent<Text>();
			}

			// Show Group
			if(group != null)
			{
				group.SetActive(true);
			}

			// Show tutorial text
			if(text != null)
			{
				text.text = tutorialText;
			}
		}

		public override void OnExit()
		{
			base.OnExit();

			if(group != null)
			{
				group.SetActive(false);
			}
			if(text != null)
			{
				text.text = tutorialText;
			}
		}
	}
}
