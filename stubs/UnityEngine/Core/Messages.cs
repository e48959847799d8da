// Stand-in for Unity's engine API: sending script messages by name (reflection, cached per type).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	/// <summary>
	/// Finds a method by name through the class hierarchy, public or not, the most derived first.
	/// </summary>
	internal static class Messages
	{
		const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		static readonly Dictionary<(Type, string, int), MethodInfo> cache = new Dictionary<(Type, string, int), MethodInfo>();

		/// <summary>A method taking at most maxParameters parameters (fewest first).</summary>
		static MethodInfo Find(Type type, string name, int maxParameters = 1)
		{
			lock (cache)
			{
				if (cache.TryGetValue((type, name, maxParameters), out MethodInfo found))
					return found;
				for (Type t = type; found == null && t != null && t != typeof(Object); t = t.BaseType)
				{
					found = t.GetMethods(Flags).Where(m => m.Name == name && m.GetParameters().Length <= maxParameters && !m.IsGenericMethodDefinition)
						.OrderBy(m => m.GetParameters().Length).FirstOrDefault();
				}
				cache[(type, name, maxParameters)] = found;
				return found;
			}
		}

		/// <summary>An engine message with no parameters (Awake, Start, Update...): sent as Send does.</summary>
		internal static bool Message(object target, string name)
		{
			return Run(target, Find(target.GetType(), name, 0), null);
		}

		/// <summary>Calls the method; false when there is none. Exceptions are reported, as the engine logs them.</summary>
		internal static bool Send(object target, string name, object arg = null)
		{
			return Run(target, Find(target.GetType(), name), arg);
		}

		/// <summary>Invokes the method if there is one; one that returns an IEnumerator runs as a coroutine.</summary>
		static bool Run(object target, MethodInfo m, object arg)
		{
			if (m == null)
				return false;
			object result = Invoke(target, m, arg);
			if (result is System.Collections.IEnumerator e && target is MonoBehaviour mb)
				Engine.StartCoroutine(mb, e);
			return true;
		}

		static object Invoke(object target, MethodInfo m, object arg)
		{
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) };
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e)
			{
				Engine.Report(e.InnerException ?? e);
				return null;
			}
		}
	}
}
