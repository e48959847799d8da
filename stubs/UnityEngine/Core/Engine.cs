// Stand-in for Unity's engine API: the host side of the stand-in (not a Unity name). It keeps every live
// object, runs the frame loop, script messages, coroutines, destroys and scene loads.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
	/// <summary>
	/// The host loop. A frame runs Start (for behaviours not started yet), Update, coroutines, the actions posted
	/// from other threads, then the end of the frame: WaitForEndOfFrame coroutines, destroys and a pending scene load.
	/// </summary>
	public static class Engine
	{
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<ScriptableObject> scriptables = new List<ScriptableObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<(Object obj, float due)> destroys = new List<(Object, float)>();
		static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
		static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
		static readonly List<(string name, int index, AsyncOperation op)> loads = new List<(string, int, AsyncOperation)>();
		static readonly Stopwatch clock = Stopwatch.StartNew();
		static double clockBase;
		static double skipped;
		static float lastFrame;
		static string persistentDataPath;

		/// <summary>The URLs that Application.OpenURL was given, in order.</summary>
		public static readonly List<string> OpenedUrls = new List<string>();

		/// <summary>Exceptions thrown by script messages, coroutines and posted actions (logged and kept, as the engine goes on).</summary>
		public static readonly List<Exception> Exceptions = new List<Exception>();

		/// <summary>True once Application.Quit was called; RunFrames and RunUntil stop then.</summary>
		public static bool QuitRequested { get; internal set; }

		/// <summary>Shortest real time a frame takes (it sleeps for the rest), so that frame limits also bound time. Default 1 ms.</summary>
		public static float MinFrameTime = 0.001f;

		/// <summary>Application.persistentDataPath: a per-user folder unless the host points it elsewhere.</summary>
		public static string PersistentDataPath
		{
			get
			{
				string path = DataPath;
				System.IO.Directory.CreateDirectory(path);
				return path;
			}
			set { persistentDataPath = value; }
		}

		/// <summary>The data path, without creating the folder.</summary>
		internal static string DataPath
		{
			get { return persistentDataPath ?? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UnityGame"); }
		}

		internal static float Now
		{
			get { return (float)(clock.Elapsed.TotalSeconds - clockBase + skipped); }
		}

		/// <summary>Moves the clock forward (Time.time, realtimeSinceStartup): the next frame's deltaTime includes it.</summary>
		public static void Skip(float seconds)
		{
			skipped += seconds;
		}

		/// <summary>Registers the builder that creates a scene's objects; the scene's index is its order of registration.</summary>
		public static void RegisterScene(string name, Action build)
		{
			scenes.Add((name, build));
		}

		/// <summary>Runs the action on the main thread during the next frame (callable from any thread).</summary>
		public static void Post(Action action)
		{
			posted.Enqueue(action);
		}

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n && !QuitRequested; i++)
				Frame();
		}

		/// <summary>Runs frames until the condition holds (checked before each frame) or maxFrames ran or Quit; true when it holds.</summary>
		public static bool RunUntil(Func<bool> condition, int maxFrames = 10000)
		{
			for (int i = 0; i < maxFrames && !QuitRequested; i++)
			{
				if (condition())
					return true;
				Frame();
			}
			return condition();
		}

		public static void Frame()
		{
			float start = Now;
			Time.BeginFrame(start - lastFrame);
			lastFrame = start;
			Input.BeginFrame();

			RunStarts();
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (mb.started && !mb.destroyed && mb.isActiveAndEnabled)
					Messages.Message(mb, "Update");
			}
			RunCoroutines(false);
			for (int n = posted.Count; n > 0 && posted.TryDequeue(out Action action); n--)
			{
				try
				{
					action();
				}
				catch (Exception e)
				{
					Report(e);
				}
			}

			RunCoroutines(true);
			foreach (var d in destroys.ToArray())
			{
				if (d.due <= Time.time)
				{
					destroys.Remove(d);
					DestroyNow(d.obj);
				}
			}
			LoadPendingScene();

			double rest = (MinFrameTime - (Now - start)) * 1000.0;
			if (rest > 0)
				Thread.Sleep((int)Math.Ceiling(rest));
		}

		/// <summary>
		/// Destroys everything (sending OnDisable/OnDestroy), clears scenes, coroutines, posted actions, input, time,
		/// loaded resources and logs. clearPrefs: PlayerPrefs start empty (the file is left alone until the next Save);
		/// otherwise they are saved to their file and read back from it on the next use, as on a second start.
		/// </summary>
		public static void Reset(bool clearPrefs = true)
		{
			foreach (GameObject go in objects.Where(o => o.transform.parentTransform == null).ToArray())
				DestroyNow(go);
			foreach (ScriptableObject so in scriptables.ToArray())
				DestroyNow(so);
			objects.Clear();
			behaviours.Clear();
			scriptables.Clear();
			coroutines.Clear();
			destroys.Clear();
			posted.Clear();
			scenes.Clear();
			loads.Clear();
			OpenedUrls.Clear();
			Exceptions.Clear();
			QuitRequested = false;
			clockBase = clock.Elapsed.TotalSeconds;
			skipped = 0;
			lastFrame = 0f;
			Time.Reset();
			Input.Reset();
			Screen.Reset();
			Application.Reset();
			Resources.Reset();
			PlayerPrefs.Reset(clearPrefs);
		}

		internal static void Report(Exception e)
		{
			Exceptions.Add(e);
			Debug.LogException(e);
		}

		// ---- objects and messages ----

		internal static void Register(GameObject go)
		{
			objects.Add(go);
		}

		internal static List<Transform> Roots()
		{
			return objects.Where(o => o.transform.parentTransform == null).Select(o => o.transform).ToList();
		}

		/// <summary>Objects of the type: GameObjects, their components and ScriptableObjects; inactive ones too if asked.</summary>
		internal static IEnumerable<Object> AllObjects(Type type, bool includeInactive)
		{
			foreach (GameObject go in objects.ToArray())
			{
				if (go.destroyed || !includeInactive && !go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					yield return go;
				foreach (Component c in go.components.ToArray())
				{
					if (!c.destroyed && type.IsInstanceOfType(c))
						yield return c;
				}
			}
			foreach (ScriptableObject so in scriptables.ToArray())
			{
				if (!so.destroyed && type.IsInstanceOfType(so))
					yield return so;
			}
		}

		internal static Component AddComponent(GameObject go, Type type)
		{
			if (go.destroyed)
				return null;
			if (typeof(Transform).IsAssignableFrom(type))
			{
				if (type == typeof(RectTransform) && !(go.transform is RectTransform))
					ReplaceTransform(go, new RectTransform());
				return go.transform;
			}
			foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
			{
				foreach (Type t in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
				{
					if (t != null && go.GetComponent(t) == null)
						AddComponent(go, t);
				}
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			UnityEngine.Events.UnityEventBase.InitSerializedFields(c);
			c.gameObject = go;
			go.components.Add(c);
			if (c is MonoBehaviour mb)
			{
				behaviours.Add(mb);
				if (go.activeInHierarchy)
					Wake(mb);
			}
			return c;
		}

		static void ReplaceTransform(GameObject go, Transform t)
		{
			Transform old = go.transform;
			t.CopyFrom(old);
			t.parentTransform = old.parentTransform;
			if (old.parentTransform != null)
				old.parentTransform.children[old.parentTransform.children.IndexOf(old)] = t;
			foreach (Transform child in old.children)
			{
				child.parentTransform = t;
				t.children.Add(child);
			}
			go.AttachTransform(t);
			old.destroyed = true;
		}

		/// <summary>While a scene builder runs: the behaviours to wake once the whole scene exists, as Unity does.</summary>
		static List<MonoBehaviour> sleeping;

		/// <summary>Awake on first activation, then OnEnable when enabled; the object is active.</summary>
		static void Wake(MonoBehaviour mb)
		{
			if (sleeping != null)
			{
				sleeping.Add(mb);
				return;
			}
			if (!mb.awoken)
			{
				mb.awoken = true;
				Messages.Message(mb, "Awake");
			}
			if (!mb.destroyed && mb.enabledFlag && !mb.onEnabled && mb.gameObject.activeInHierarchy)
			{
				mb.onEnabled = true;
				Messages.Message(mb, "OnEnable");
			}
		}

		internal static void Enable(MonoBehaviour mb)
		{
			Wake(mb);
		}

		internal static void Disable(MonoBehaviour mb)
		{
			if (mb.onEnabled)
			{
				mb.onEnabled = false;
				Messages.Message(mb, "OnDisable");
			}
		}

		/// <summary>After an object's activeSelf or parent changed: messages down the hierarchy if activeInHierarchy changed.</summary>
		internal static void ActiveChanged(GameObject go, bool wasActive)
		{
			bool now = go.activeInHierarchy;
			if (now == wasActive)
				return;
			if (now)
				Activate(go.transform);
			else
				Deactivate(go.transform);
		}

		static void Activate(Transform t)
		{
			GameObject go = t.gameObject;
			foreach (Component c in go.components.ToArray())
			{
				if (c is MonoBehaviour mb && !mb.destroyed && go.activeInHierarchy)
					Wake(mb);
			}
			foreach (Transform child in t.children.ToArray())
			{
				if (child.gameObject.activeInHierarchy)
					Activate(child);
			}
		}

		static void Deactivate(Transform t)
		{
			foreach (Component c in t.gameObject.components.ToArray())
			{
				if (c is MonoBehaviour mb && !mb.destroyed)
				{
					Disable(mb);
					StopCoroutines(mb, co => true);
				}
			}
			foreach (Transform child in t.children.ToArray())
				Deactivate(child);
		}

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			destroys.Add((obj, Time.time + delay));
		}

		internal static void DestroyNow(Object obj)
		{
			if (Object.IsNull(obj))
				return;
			if (obj is GameObject go)
			{
				List<Transform> all = go.transform.SelfAndDescendants().ToList();
				if (go.activeInHierarchy)
					Deactivate(go.transform);
				foreach (Transform t in all)
				{
					foreach (Component c in t.gameObject.components.ToArray())
					{
						if (c is MonoBehaviour mb)
							Ended(mb);
					}
				}
				go.transform.parentTransform?.children.Remove(go.transform);
				foreach (Transform t in all)
				{
					objects.Remove(t.gameObject);
					foreach (Component c in t.gameObject.components)
						c.destroyed = true;
					t.gameObject.destroyed = true;
				}
			}
			else if (obj is Transform)
			{
				Debug.LogError("Destroying the transform component is not allowed.");
			}
			else if (obj is Component c)
			{
				if (c is MonoBehaviour mb)
				{
					Disable(mb);
					Ended(mb);
				}
				c.gameObject.components.Remove(c);
				c.destroyed = true;
			}
			else
			{
				if (obj is ScriptableObject so)
				{
					Messages.Message(so, "OnDisable");
					Messages.Message(so, "OnDestroy");
					scriptables.Remove(so);
				}
				obj.destroyed = true;
			}
		}

		static void Ended(MonoBehaviour mb)
		{
			StopCoroutines(mb, co => true);
			if (mb.awoken)
				Messages.Message(mb, "OnDestroy");
			behaviours.Remove(mb);
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 100; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in behaviours.ToArray())
				{
					if (!mb.started && mb.awoken && !mb.destroyed && mb.isActiveAndEnabled)
					{
						mb.started = true;
						any = true;
						Messages.Message(mb, "Start");
					}
				}
				if (!any)
					break;
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null)
				return null;
			if (!owner.gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, routine = routine };
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour owner, Func<Coroutine, bool> which)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (ReferenceEquals(co.owner, owner) && !co.done && which(co))
					co.done = true;
			}
		}

		/// <summary>Runs the coroutine to its next yield and notes what it waits for.</summary>
		static void Advance(Coroutine co)
		{
			co.waitFrame = int.MinValue;
			co.resumeTime = 0f;
			co.endOfFrame = false;
			co.waitUntil = null;
			while (!co.done)
			{
				if (co.stack.Count == 0)
				{
					co.done = true;
					break;
				}
				IEnumerator top = co.stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Report(e);
					co.done = true;
					break;
				}
				if (co.done)
					break;
				if (!moved)
				{
					co.stack.Pop();
					continue;
				}
				object y = top.Current;
				co.waitFrame = Time.frameCount;
				switch (y)
				{
					case WaitForSeconds w:
						co.resumeTime = Time.time + w.seconds;
						return;
					case WaitForEndOfFrame _:
						co.waitFrame = int.MinValue;
						co.endOfFrame = true;
						return;
					case CustomYieldInstruction c:
						co.waitUntil = () => !c.keepWaiting;
						return;
					case Coroutine other:
						co.waitUntil = () => other.done;
						return;
					case AsyncOperation op:
						co.waitUntil = () => op.isDone;
						return;
					case IEnumerator nested:
						co.stack.Push(nested);
						co.waitFrame = int.MinValue;
						continue;
					default:
						return;
				}
			}
			coroutines.Remove(co);
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (Coroutine co in coroutines.ToArray())
			{
				if (co.done || co.owner.destroyed)
				{
					co.done = true;
					coroutines.Remove(co);
					continue;
				}
				if (co.endOfFrame != endOfFrame || co.waitFrame >= Time.frameCount || Time.time < co.resumeTime)
					continue;
				bool ready;
				try
				{
					ready = co.waitUntil == null || co.waitUntil();
				}
				catch (Exception e)
				{
					Report(e);
					ready = true;
				}
				if (ready)
					Advance(co);
			}
		}

		// ---- scenes ----

		internal static int SceneIndex(string name)
		{
			return scenes.FindIndex(s => s.name == name);
		}

		internal static string SceneName(int index)
		{
			return index >= 0 && index < scenes.Count ? scenes[index].name : null;
		}

		internal static AsyncOperation RequestLoad(string name, int index)
		{
			AsyncOperation op = new AsyncOperation();
			loads.Add((name ?? SceneName(index), name != null ? SceneIndex(name) : index, op));
			return op;
		}

		/// <summary>The last asked load: objects not kept by DontDestroyOnLoad go, the builder runs, OnLevelWasLoaded is sent.</summary>
		static void LoadPendingScene()
		{
			if (loads.Count == 0 || !loads[loads.Count - 1].op.allowSceneActivation)
				return;
			var (name, index, _) = loads[loads.Count - 1];
			AsyncOperation[] ops = loads.Select(l => l.op).ToArray();
			loads.Clear();
			foreach (GameObject go in objects.Where(o => o.transform.parentTransform == null && !o.keepOnLoad).ToArray())
				DestroyNow(go);
			Application.SetLoaded(index, name ?? "");
			if (index >= 0 && index < scenes.Count)
			{
				sleeping = new List<MonoBehaviour>();
				try
				{
					scenes[index].build?.Invoke();
				}
				catch (Exception e)
				{
					Report(e);
				}
				List<MonoBehaviour> built = sleeping;
				sleeping = null;
				foreach (MonoBehaviour mb in built)
				{
					if (!mb.destroyed && mb.gameObject.activeInHierarchy)
						Wake(mb);
				}
			}
			else
			{
				Debug.LogWarning("Scene '" + (name ?? index.ToString()) + "' has no builder: nothing built.");
			}
			foreach (AsyncOperation op in ops)
				op.done = true;
			foreach (MonoBehaviour mb in behaviours.ToArray())
			{
				if (!mb.destroyed && mb.gameObject.activeInHierarchy)
					Messages.Send(mb, "OnLevelWasLoaded", index);
			}
		}
	}
}
