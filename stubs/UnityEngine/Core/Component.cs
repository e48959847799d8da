// Stand-in for Unity's engine API: Component and Behaviour.
using System;

namespace UnityEngine
{
	/// <summary>
	/// A part of a GameObject; forwards its lookups to the object.
	/// </summary>
	public class Component : Object
	{
		internal GameObject owner;

		public GameObject gameObject
		{
			// Still returns the old object after Destroy in this stub, where Unity throws
			// MissingReferenceException.
			get { return this.owner; }
			internal set { this.owner = value; }
		}

		public Transform transform
		{
			get { return this.owner?.transform; }
		}

		public override string name
		{
			get { return this.owner != null ? this.owner.name : base.name; }
			set
			{
				if (this.owner != null)
					this.owner.name = value;
				else
					base.name = value;
			}
		}

		public Component GetComponent(Type type)
		{
			return this.owner.GetComponent(type);
		}

		public T GetComponent<T>()
		{
			return this.owner.GetComponent<T>();
		}

		public Component GetComponent(string type)
		{
			return this.owner.GetComponent(type);
		}

		public Component[] GetComponents(Type type)
		{
			return this.owner.GetComponents(type);
		}

		public T[] GetComponents<T>()
		{
			return this.owner.GetComponents<T>();
		}

		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			return this.owner.GetComponentInChildren(type, includeInactive);
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			return this.owner.GetComponentInChildren<T>(includeInactive);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			return this.owner.GetComponentsInChildren(type, includeInactive);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return this.owner.GetComponentsInChildren<T>(includeInactive);
		}

		public void SendMessage(string methodName, object value = null)
		{
			this.owner.SendMessage(methodName, value);
		}
	}

	/// <summary>
	/// A component that can be enabled; a MonoBehaviour gets OnEnable/OnDisable when that changes on an active object.
	/// </summary>
	public class Behaviour : Component
	{
		internal bool enabledFlag = true;

		public bool enabled
		{
			get { return this.enabledFlag; }
			// On a destroyed component this setter only stores the flag and sends nothing, unlike
			// Unity, which throws MissingReferenceException when enabled is used after Destroy.
			set
			{
				if (value == this.enabledFlag)
					return;
				this.enabledFlag = value;
				if (this is MonoBehaviour mb && !this.destroyed && this.owner != null && this.owner.activeInHierarchy)
				{
					if (value)
						Engine.Enable(mb);
					else
						Engine.Disable(mb);
				}
			}
		}

		public bool isActiveAndEnabled
		{
			get { return this.enabledFlag && this.owner != null && this.owner.activeInHierarchy; }
		}
	}
}
