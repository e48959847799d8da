/*
 * Waits for a click on the button found at buttonPath, on top of BaseStepBehaviour's group and
 * text handling. The click listener is added in OnEnter and removed in OnExit before the base
 * cleanup. If the path or the Button component is missing, no listener is added.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace M3
{
	public class ButtonClickStepBehaviour : BaseStepBehaviour 
	{
		[TutorialSceneObject] public string buttonPath;

		private Button button;

		public override void OnEnter()
		{
			base.OnEnter();

			GameObject buttonGO = FindSceneObject(buttonPath);
			if(buttonGO == null)
			{
				return;
			}

			button = buttonGO.GetComponent<Button>();
			if(button == null)
			{
				return;
			}

			button.onClick.AddListener(OnButtonClick);
		}
		public override void OnExit()
		{
			if(button != null)
			{
				button.onClick.RemoveListener(OnButtonClick);
			}
			base.OnExit();
		}
		public override void OnSkip()
		{
			if(button != null)
			{
				// A Button answers a submit event by invoking onClick when it is active and
				// interactable, so skipping reaches OnButtonClick just as a real press would.
				PointerEventData eventData = new PointerEventData(EventSystem.current);
				ExecuteEvents.Execute(button.gameObject, eventData, ExecuteEvents.submitHandler);
			}
			else
			{
				base.OnSkip();
			}
		}

		void OnButtonClick()
		{
			Game.GetTutorialMgr().NextStep();
		}
	}
}
