// Stand-in for Unity's engine API: ScriptableObject.
using System;

namespace UnityEngine
{
	/// <summary>
	/// A data object; gets Awake and OnEnable when created or loaded, OnDisable and OnDestroy when destroyed.
	/// </summary>
	public class ScriptableObject : Object
	{
		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject so = Create(type);
			Enabled(so);
			return so;
		}

		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		internal static ScriptableObject Create(Type type)
		{
			ScriptableObject so = (ScriptableObject)Activator.CreateInstance(type, true);
			UnityEngine.Events.UnityEventBase.InitSerializedFields(so);
			Engine.scriptables.Add(so);
			return so;
		}

		internal static void Enabled(ScriptableObject so)
		{
			Messages.Message(so, "Awake");
			Messages.Message(so, "OnEnable");
		}
	}
}
