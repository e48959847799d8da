// The host's part: builds the objects that the game's scenes would hold (there are no scene files here).
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using M3;

namespace Start
{
	public static class Scenes
	{
		/// <summary>Windows a Menu scene holds; UI windows without a class of their own are plain UIM3 windows.</summary>
		public static readonly string[] MenuWindows =
		{
			"UILoading", "UINoNet", "UIRegisterGate", "UIVerifyGate", "UIVcodeTimeout", "UIVcodeInvalid", "UIFBGate",
			"UITrialGate", "UITrialOnGoing", "UIFreeAccess", "UIPromoOnGoing", "UIInsufficientLoad", "UISubscribeGate",
			"UISubscribeGateInApp", "UIInAppSubFail", "UISubCheckFail", "UIMenu",
		};

		/// <summary>Registers the Splash scene and a Menu scene holding the given windows (MenuWindows when none).</summary>
		public static void Register(params string[] menuWindows)
		{
			Engine.RegisterScene("Splash", BuildSplash);
			Engine.RegisterScene("Menu", () => Windows(menuWindows.Length > 0 ? menuWindows : MenuWindows));
		}

		public static void BuildSplash()
		{
			new GameObject("Game", typeof(PRITANEX.Game));
			new GameObject("AltitudePlatformMgr", typeof(AltitudePlatformMgr));
			Window("UISplash", true).GetComponent<UISplash>().appStoreURL = "market://details?id=game";
			Windows("UILoading", "UINoNet");
		}

		public static void Windows(params string[] names)
		{
			foreach (string name in names)
				Window(name);
		}

		/// <summary>
		/// A window object named after its window class (UIM3 when the game has none of that name), its references
		/// wired to children named after the fields, inactive unless asked.
		/// </summary>
		public static GameObject Window(string name, bool active = false)
		{
			// The in-app gate is the subscribe gate's class with its own layout; the windows for an ongoing trial,
			// free access and a promo are the trial gate's (their OK loads the player's data and opens the menu).
			string className = name == "UISubscribeGateInApp" ? "UISubscribeGate"
				: name == "UITrialOnGoing" || name == "UIFreeAccess" || name == "UIPromoOnGoing" ? "UITrialGate" : name;
			Type type = typeof(UIM3).Assembly.GetType("M3." + className) ?? typeof(UIM3).Assembly.GetType(className) ?? typeof(UIM3);
			return Build(name, type, active);
		}

		public static GameObject Build(string name, Type type, bool active = true, Transform parent = null)
		{
			GameObject go = new GameObject(name, typeof(RectTransform));
			go.SetActive(false);
			if (parent != null)
				go.transform.SetParent(parent, false);
			Wire(go.AddComponent(type), 2);
			go.SetActive(active);
			return go;
		}

		/// <summary>Fills the component's empty serialized references with children named after the fields.</summary>
		public static void Wire(Component component, int depth)
		{
			for (Type t = component.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((!field.IsPublic && field.GetCustomAttribute<SerializeField>() == null) || field.GetValue(component) as UnityEngine.Object != null)
						continue;
					if (field.FieldType == typeof(GameObject))
						field.SetValue(component, Child(component, field.Name, typeof(RectTransform)));
					else if (typeof(Component).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract && depth > 0
						&& !field.Name.ToLowerInvariant().Contains("prefab"))
					{
						GameObject child = Child(component, field.Name, typeof(RectTransform));
						Component part = child.GetComponent(field.FieldType) ?? child.AddComponent(field.FieldType);
						if (part is MonoBehaviour && !(part is Graphic) && !(part is Selectable))
							Wire(part, depth - 1);
						field.SetValue(component, part);
					}
				}
			}
		}

		static GameObject Child(Component parent, string name, params Type[] components)
		{
			GameObject child = new GameObject(name, components);
			child.transform.SetParent(parent.transform, false);
			return child;
		}
	}
}
