// Part of a stand-in for Unity's engine API: UnityEngine.Events (UnityEvent, UnityAction).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	/// <summary>
	/// Base of all UnityEvents: a list of listeners, invoked in the order they were added.
	/// </summary>
	[Serializable]
	public abstract class UnityEventBase
	{
		/// <summary>
		/// Listeners added at run time; not serialized, so a clone starts with none (as in Unity).
		/// </summary>
		[NonSerialized]
		private List<Delegate> calls;

		private List<Delegate> Calls
		{
			get { return this.calls ?? (this.calls = new List<Delegate>()); }
		}

		public void RemoveAllListeners()
		{
			this.Calls.Clear();
		}

		protected void Add(Delegate call)
		{
			this.Calls.Add(call);
		}

		protected void Remove(Delegate call)
		{
			this.Calls.RemoveAll(c => c.Equals(call));
		}

		/// <summary>
		/// The listeners as they were when the invoke started, so a listener may add or remove others.
		/// </summary>
		protected Delegate[] Snapshot()
		{
			return this.Calls.ToArray();
		}

		/// <summary>
		/// What Unity's deserialization does for a new component: every serialized field (public, or
		/// [SerializeField]) that is null and holds a UnityEvent or an AnimationCurve gets a new
		/// instance. Called by the engine when a component is created.
		/// </summary>
		internal static void InitSerializedFields(object target)
		{
			for (Type t = target.GetType(); t != null && t != typeof(object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true)))
						continue;
					Type ft = f.FieldType;
					if (ft.IsAbstract || !(typeof(UnityEventBase).IsAssignableFrom(ft) || ft == typeof(AnimationCurve)))
						continue;
					if (f.GetValue(target) == null)
						f.SetValue(target, Activator.CreateInstance(ft));
				}
			}
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction call) { this.Add(call); }
		public void RemoveListener(UnityAction call) { this.Remove(call); }

		public void Invoke()
		{
			foreach (Delegate d in this.Snapshot())
				((UnityAction)d)();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> call) { this.Add(call); }
		public void RemoveListener(UnityAction<T0> call) { this.Remove(call); }

		public void Invoke(T0 arg0)
		{
			foreach (Delegate d in this.Snapshot())
				((UnityAction<T0>)d)(arg0);
		}
	}
}
