// Part of a stand-in for Unity's engine API: UnityEngine.EventSystems (event data, handlers, ExecuteEvents).
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	/// <summary>
	/// Base of the UI components.
	/// </summary>
	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive()
		{
			return this.isActiveAndEnabled;
		}
	}

	/// <summary>
	/// The scene's event system: the newest enabled one is current. Nothing routes input here; a host
	/// sends events with ExecuteEvents.
	/// </summary>
	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }

		protected virtual void OnEnable()
		{
			current = this;
		}

		protected virtual void OnDisable()
		{
			if (current == this)
				current = null;
		}
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem)
		{
			this.eventSystem = eventSystem;
		}

		public EventSystem eventSystem { get; private set; }
		public bool used { get; private set; }

		public void Use()
		{
			this.used = true;
		}
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem)
		{
		}

		public Vector2 position { get; set; }
	}

	public interface IEventSystemHandler
	{
	}

	public interface ISubmitHandler : IEventSystemHandler
	{
		void OnSubmit(BaseEventData eventData);
	}

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static EventFunction<ISubmitHandler> submitHandler
		{
			get { return (h, d) => h.OnSubmit(d); }
		}

		/// <summary>
		/// Calls the function on every component of target that handles T (behaviours only when active and
		/// enabled); true when one did.
		/// </summary>
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			if (target == null || !target.activeInHierarchy)
				return false;
			List<T> handlers = new List<T>();
			foreach (Component c in target.GetComponents(typeof(T)))
			{
				if (!(c is Behaviour b) || b.isActiveAndEnabled)
					handlers.Add((T)(object)c);
			}
			foreach (T h in handlers)
				functor(h, eventData);
			return handlers.Count > 0;
		}
	}
}
