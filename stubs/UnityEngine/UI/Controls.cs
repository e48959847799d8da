// Part of a stand-in for Unity's engine API: UnityEngine.UI controls (Selectable, Button, Toggle, InputField,
// ScrollRect).
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	/// <summary>
	/// A control the player can use; it takes input only while active, interactable and not blocked by a
	/// CanvasGroup above it.
	/// </summary>
	[RequireComponent(typeof(RectTransform))]
	public class Selectable : UIBehaviour
	{
		public bool interactable { get; set; } = true;

		public virtual bool IsInteractable()
		{
			if (!this.interactable)
				return false;
			for (Transform t = this.transform; t != null; t = t.parent)
			{
				foreach (CanvasGroup g in t.GetComponents<CanvasGroup>())
				{
					if (!g.interactable)
						return false;
					if (g.ignoreParentGroups)
						return true;
				}
			}
			return true;
		}
	}

	/// <summary>
	/// A host clicks it with onClick.Invoke(), or with ExecuteEvents.submitHandler to respect interactable.
	/// </summary>
	public class Button : Selectable, ISubmitHandler
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent
		{
		}

		[SerializeField]
		private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick
		{
			get { return this.m_OnClick; }
			set { this.m_OnClick = value; }
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			if (this.IsActive() && this.IsInteractable())
				this.m_OnClick.Invoke();
		}
	}

	/// <summary>
	/// Setting isOn to a new value raises onValueChanged; a submit flips it.
	/// </summary>
	public class Toggle : Selectable, ISubmitHandler
	{
		[Serializable]
		public class ToggleEvent : UnityEvent<bool>
		{
		}

		public ToggleEvent onValueChanged = new ToggleEvent();

		[SerializeField]
		private bool m_IsOn;

		public bool isOn
		{
			get { return this.m_IsOn; }
			set
			{
				if (this.m_IsOn == value)
					return;
				this.m_IsOn = value;
				this.onValueChanged.Invoke(value);
			}
		}

		public virtual void OnSubmit(BaseEventData eventData)
		{
			if (this.IsActive() && this.IsInteractable())
				this.isOn = !this.isOn;
		}
	}

	public class InputField : Selectable
	{
		[SerializeField]
		private string m_Text = "";

		[SerializeField]
		private int m_CharacterLimit;

		/// <summary>
		/// Cut to characterLimit when that is above 0.
		/// </summary>
		public string text
		{
			get { return this.m_Text; }
			set
			{
				value = value ?? "";
				this.m_Text = this.m_CharacterLimit > 0 && value.Length > this.m_CharacterLimit ? value.Substring(0, this.m_CharacterLimit) : value;
			}
		}

		public int characterLimit
		{
			get { return this.m_CharacterLimit; }
			set { this.m_CharacterLimit = value; }
		}
	}

	public class ScrollRect : UIBehaviour
	{
		public RectTransform content;
	}
}
