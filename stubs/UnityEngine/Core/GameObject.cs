// Stand-in for Unity's engine API: UnityEngine.GameObject.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// A named object holding components, with an active flag and a place in the transform hierarchy.
	/// </summary>
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfFlag = true;
		internal bool keepOnLoad;
		Transform transformComponent;

		/// <summary>
		/// Any string can be assigned as a tag in this stub, unlike Unity, which throws when the
		/// tag is not defined in its tag list.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, new Type[0])
		{
		}

		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			bool rect = components.Any(t => typeof(RectTransform).IsAssignableFrom(t));
			this.AttachTransform(rect ? new RectTransform() : new Transform());
			Engine.Register(this);
			foreach (Type t in components)
			{
				if (!typeof(Transform).IsAssignableFrom(t))
					this.AddComponent(t);
			}
		}

		/// <summary>Cloning: an inactive object with the given transform kind and no messages yet.</summary>
		internal GameObject(string name, bool rect)
		{
			this.name = name;
			this.activeSelfFlag = false;
			this.AttachTransform(rect ? new RectTransform() : new Transform());
			Engine.Register(this);
		}

		internal void AttachTransform(Transform t)
		{
			t.gameObject = this;
			if (this.transformComponent != null)
				this.components[this.components.IndexOf(this.transformComponent)] = t;
			else
				this.components.Insert(0, t);
			this.transformComponent = t;
		}

		public Transform transform
		{
			get { return this.transformComponent; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public bool activeSelf
		{
			get { return this.activeSelfFlag; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (this.destroyed)
					return false;
				for (Transform t = this.transformComponent; t != null; t = t.parentTransform)
				{
					if (!t.gameObject.activeSelfFlag)
						return false;
				}
				return true;
			}
		}

		public void SetActive(bool value)
		{
			if (this.destroyed || value == this.activeSelfFlag)
				return;
			bool was = this.activeInHierarchy;
			this.activeSelfFlag = value;
			Engine.ActiveChanged(this, was);
		}

		public Component AddComponent(Type componentType)
		{
			return Engine.AddComponent(this, componentType);
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)this.AddComponent(typeof(T));
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in this.components)
			{
				if (!c.destroyed && type.IsInstanceOfType(c))
					return c;
			}
			return null;
		}

		public T GetComponent<T>()
		{
			object c = this.GetComponent(typeof(T));
			return c == null ? default(T) : (T)c;
		}

		public Component GetComponent(string type)
		{
			return this.components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type);
		}

		public Component[] GetComponents(Type type)
		{
			return this.components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
		}

		public T[] GetComponents<T>()
		{
			return this.GetComponents(typeof(T)).Cast<T>().ToArray();
		}

		/// <summary>Depth first over this object and its children; only active objects unless includeInactive.</summary>
		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> found = new List<Component>();
			this.CollectInChildren(type, includeInactive, found);
			return found.ToArray();
		}

		void CollectInChildren(Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !this.activeInHierarchy)
				return;
			found.AddRange(this.GetComponents(type));
			foreach (Transform child in this.transformComponent.children.ToArray())
				child.gameObject.CollectInChildren(type, includeInactive, found);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			return this.GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		}

		public Component GetComponentInChildren(Type type, bool includeInactive = false)
		{
			return this.GetComponentsInChildren(type, includeInactive).FirstOrDefault();
		}

		public T GetComponentInChildren<T>(bool includeInactive = false)
		{
			object c = this.GetComponentInChildren(typeof(T), includeInactive);
			return c == null ? default(T) : (T)c;
		}

		/// <summary>Calls the named method on every MonoBehaviour of this object (a host fires animation events so).</summary>
		public void SendMessage(string methodName, object value = null)
		{
			bool received = false;
			foreach (Component c in this.components.ToArray())
			{
				if (c is MonoBehaviour mb && !mb.destroyed)
					received |= Messages.Send(mb, methodName, value);
			}
			// This stub logs a warning when no receiver is found, unlike Unity, which logs an
			// error under its default RequireReceiver option.
			if (!received)
				Debug.LogWarning("SendMessage " + methodName + " has no receiver on " + this.name);
		}

		/// <summary>An active object by name, or by a path "a/b" of names down the hierarchy ("/a/b": from a root).</summary>
		public static GameObject Find(string name)
		{
			bool rooted = name.StartsWith("/");
			string[] parts = name.Trim('/').Split('/');
			foreach (GameObject go in Engine.objects.ToArray())
			{
				if (!go.activeInHierarchy || go.name != parts[parts.Length - 1])
					continue;
				Transform t = go.transformComponent;
				int i = parts.Length - 1;
				while (i > 0 && t.parentTransform != null && t.parentTransform.name == parts[i - 1])
				{
					t = t.parentTransform;
					i--;
				}
				if (i == 0 && (!rooted || t.parentTransform == null))
					return go;
			}
			return null;
		}
	}
}
