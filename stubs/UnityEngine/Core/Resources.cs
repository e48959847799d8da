// Stand-in for Unity's engine API: Resources. ScriptableObjects are read from Resources/<path>.json beside the
// build; there are no prefabs, sprites or sound files, so those load as null, but for an AudioClip that a config
// names ({"name": "..."}), which gives a blank placeholder clip of that name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		/// <summary>
		/// The ScriptableObject at Resources/path.json (the same instance until Engine.Reset). Its class is the
		/// type asked for, or when that is not a concrete ScriptableObject class, the one named like the file.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			if (loaded.TryGetValue(path, out Object found) && found != null)
				return systemTypeInstance.IsInstanceOfType(found) ? found : null;
			string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".json");
			if (!File.Exists(file))
				return null;
			Type type = systemTypeInstance;
			if (!typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract || type == typeof(ScriptableObject))
				type = FindScriptableType(Path.GetFileName(path), systemTypeInstance);
			if (type == null)
				return null;
			ScriptableObject so = ScriptableObject.Create(type);
			so.name = Path.GetFileName(path);
			using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
				SerializedJson.Fill(so, doc.RootElement);
			loaded[path] = so;
			ScriptableObject.Enabled(so);
			return so;
		}

		/// <summary>A ScriptableObject class of that name in the loaded assemblies, else in the assemblies beside the build.</summary>
		static Type FindScriptableType(string name, Type asked)
		{
			Type found = FindLoadedType(name, asked);
			if (found != null)
				return found;
			foreach (string dll in Directory.GetFiles(AppContext.BaseDirectory, "*.dll"))
			{
				try
				{
					Assembly.LoadFrom(dll);
				}
				catch (Exception)
				{
				}
			}
			return FindLoadedType(name, asked);
		}

		static Type FindLoadedType(string name, Type asked)
		{
			return AppDomain.CurrentDomain.GetAssemblies().SelectMany(a =>
			{
				try
				{
					return a.GetTypes();
				}
				catch (ReflectionTypeLoadException e)
				{
					return e.Types.Where(t => t != null).ToArray();
				}
			}).FirstOrDefault(t => t.Name == name && !t.IsAbstract && typeof(ScriptableObject).IsAssignableFrom(t) && asked.IsAssignableFrom(t));
		}

		/// <summary>Every object of the type, inactive ones included (GameObjects, components, ScriptableObjects).</summary>
		public static T[] FindObjectsOfTypeAll<T>() where T : Object
		{
			return Engine.AllObjects(typeof(T), true).Cast<T>().ToArray();
		}

		internal static void Reset()
		{
			loaded.Clear();
		}
	}

	/// <summary>
	/// Fills the fields that Unity serializes (public, or [SerializeField]; not static, readonly or [NonSerialized])
	/// from a JSON object keyed by field name. Engine object references stay null, but for a named AudioClip's
	/// placeholder; missing keys keep initializers.
	/// </summary>
	internal static class SerializedJson
	{
		internal static IEnumerable<FieldInfo> SerializedFields(Type type)
		{
			for (Type t = type; t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
						yield return f;
				}
			}
		}

		internal static void Fill(object target, JsonElement json)
		{
			if (json.ValueKind != JsonValueKind.Object)
				return;
			foreach (FieldInfo f in SerializedFields(target.GetType()))
			{
				if (json.TryGetProperty(f.Name, out JsonElement value))
					f.SetValue(target, Convert(value, f.FieldType, f.GetValue(target)));
			}
		}

		static object Convert(JsonElement json, Type type, object current)
		{
			if (type == typeof(AudioClip) && json.ValueKind == JsonValueKind.Object && json.TryGetProperty("name", out JsonElement clipName))
				return new AudioClip { name = clipName.GetString() };
			if (typeof(Object).IsAssignableFrom(type) || typeof(Delegate).IsAssignableFrom(type))
				return null;
			if (json.ValueKind == JsonValueKind.Null)
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type == typeof(string))
				return json.ValueKind == JsonValueKind.String ? json.GetString() : json.GetRawText();
			if (type == typeof(bool))
				return json.ValueKind == JsonValueKind.String ? bool.Parse(json.GetString()) : json.GetBoolean();
			if (type.IsEnum)
				return json.ValueKind == JsonValueKind.String ? Enum.Parse(type, json.GetString(), true) : Enum.ToObject(type, json.GetInt64());
			if (type.IsPrimitive || type == typeof(decimal))
			{
				if (json.ValueKind == JsonValueKind.String)
					return System.Convert.ChangeType(json.GetString(), type, System.Globalization.CultureInfo.InvariantCulture);
				return json.TryGetInt64(out long l) && type != typeof(float) && type != typeof(double) && type != typeof(decimal)
					? System.Convert.ChangeType(l, type) : System.Convert.ChangeType(json.GetDouble(), type);
			}
			if (type.IsArray)
			{
				Type e = type.GetElementType();
				JsonElement[] items = json.EnumerateArray().ToArray();
				Array array = Array.CreateInstance(e, items.Length);
				for (int i = 0; i < items.Length; i++)
					array.SetValue(Convert(items[i], e, null), i);
				return array;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				Type e = type.GetGenericArguments()[0];
				IList list = (IList)Activator.CreateInstance(type);
				foreach (JsonElement item in json.EnumerateArray())
					list.Add(Convert(item, e, null));
				return list;
			}
			if (json.ValueKind != JsonValueKind.Object)
				return current;
			object value = current ?? (type.IsValueType || type.GetConstructor(Type.EmptyTypes) != null
				? Activator.CreateInstance(type) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type));
			Fill(value, json);
			return value;
		}
	}
}
