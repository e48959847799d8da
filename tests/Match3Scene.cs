// The Match3 scene's objects, wired as the scene holds them, and the host's moves in a round.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using M3;
using PRITANEX;
using Start;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

namespace Tests
{
	public static class Match3Scene
	{
		public static readonly string[] Windows =
		{
			"UILoading", "UIHud", "UIGameOver", "UIMysteryBox", "UIMysteryBoxResult", "UIRatingsPrompt", "UIPause", "UIConfirmExit",
			"UIFBScoreShare", "UIFBHighScoreShare", "UIFBShareSuccess", "UIFBShareFail",
		};

		/// <summary>The bubble and popup texts the TimeAlerter raised.</summary>
		public static readonly List<string> Alerts = new List<string>();

		/// <summary>Registers "Match3", holding these extra windows too.</summary>
		public static void Register(params string[] windows)
		{
			Alerts.Clear();
			Engine.RegisterScene("Match3", () => Build(windows));
		}

		public static void Build(params string[] windows)
		{
			new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
			new GameObject("GemPool", typeof(GemPool));
			ScoreTracker score = new GameObject("ScoreTracker").AddComponent<ScoreTracker>();
			TimeTracker time = new GameObject("TimeTracker").AddComponent<TimeTracker>();
			GemGrid grid = new GameObject("GemGrid").AddComponent<GemGrid>();
			GemPicker picker = new GameObject("GemPicker").AddComponent<GemPicker>();
			grid.mysteryBoxPrefab = Prefab("MysteryBox");
			grid.timeUp = Scenes.Build("TimeUp", typeof(TimeUp), false).GetComponent<TimeUp>();
			grid.timeUp.gameObject.AddComponent<Animator>();
			grid.timeUp.timeUpStateName = "TimeUp";
			new GameObject("UIGemClearScorePool").AddComponent<UIGemClearScorePool>().gemClearScoreTextPrefab = Prefab("UIGemClearScore", typeof(UIGemClearScore), typeof(Text));

			TimeAlerter alerter = new GameObject("TimeAlerter").AddComponent<TimeAlerter>();
			time.OnTimeChanged += alerter.OnTimeChanged;
			foreach (FieldInfo f in typeof(TimeAlerter).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
				(f.GetValue(alerter) as StringUnityEvent)?.AddListener(Alerts.Add);

			List<Component> shared = new List<Component> { score, time, grid, picker };
			List<Component> shown = Windows.Concat(windows).Select(n => Scenes.Window(n).GetComponent<Altitude.Game.UIWindow>()).ToList<Component>();
			shared.AddRange(shown.OfType<UIMysteryBoxResult>());
			// Windows point at the scene's trackers and windows, not at their own children.
			foreach (Component window in shown)
			{
				foreach (FieldInfo f in window.GetType().GetFields())
				{
					Component part = shared.FirstOrDefault(c => c.GetType() == f.FieldType);
					if (part != null && f.GetValue(window) is Component own && own != part)
					{
						own.gameObject.SetActive(false);
						f.SetValue(window, part);
					}
				}
			}

			UIHud hud = shown.OfType<UIHud>().First();
			hud.shuffleButton.onClick.AddListener(grid.Shuffle);
			Button pause = new GameObject("pauseButton", typeof(RectTransform), typeof(Button)).GetComponent<Button>();
			pause.transform.SetParent(hud.transform, false);
			pause.onClick.AddListener(hud.OnPauseClicked);

			LevelKickoff kickoff = new GameObject("LevelKickoff", typeof(Animator)).AddComponent<LevelKickoff>();
			kickoff.gemPicker = picker;
			kickoff.timeTracker = time;
			kickoff.shuffleButton = hud.shuffleButton;
			kickoff.pauseButton = pause;
		}

		static GameObject Prefab(string name, params Type[] components)
		{
			GameObject prefab = new GameObject(name, components);
			prefab.SetActive(false);
			return prefab;
		}

		public static GemGrid Grid => Object.FindObjectOfType<GemGrid>();

		static void Wait(Func<bool> condition) => Assert.True(Engine.RunUntil(condition, 20000), "not reached");

		/// <summary>The Game and platform objects the Splash scene leaves running.</summary>
		public static void Boot()
		{
			new GameObject("Game", typeof(Game));
			new GameObject("AltitudePlatformMgr", typeof(AltitudePlatformMgr));
			Engine.Frame();
		}

		/// <summary>Enters the Match3 state with the boosts the menu kept, until the board fell in.</summary>
		public static void Enter(BoostType boosts = BoostType.None)
		{
			GameObject held = new GameObject("Boosts Selected");
			held.AddComponent<BoostsSelected>().boostsMask = boosts;
			Object.DontDestroyOnLoad(held);
			Game.GetGameStateMgr().SetNextState("Match3");
			Wait(() => GameObject.Find("UIHud") != null && Grid != null && Grid.GetGem(0, 0) != null && !Grid.GetIsBusy());
		}

		/// <summary>The countdown animation's last event.</summary>
		public static void Kickoff()
		{
			GameObject.Find("LevelKickoff").SendMessage("OnAnimationComplete");
		}

		/// <summary>The mouse presses a cell's gem, drags it onto the neighbour and lets go.</summary>
		public static void Drag(int x, int y, int toX, int toY)
		{
			Input.SetMouse(Grid.GridToWorldPosition(x, y), true);
			Engine.Frame();
			Input.SetMouse(Grid.GridToWorldPosition(toX, toY), true);
			Engine.Frame();
			Input.SetMouse(Grid.GridToWorldPosition(toX, toY), false);
			Engine.Frame();
		}

		/// <summary>Sets gem types by initial, rows from the top; '.' and the rest take a lineless Red/Blue/Green/Yellow pattern, so Purple and Orange line up only as painted.</summary>
		public static void Paint(params string[] rows)
		{
			string[] ids = GemConfig.GetGemTypes().Select(t => t.id).ToArray();
			GemGrid grid = Grid;
			for (int y = 0; y < grid.height; y++)
			{
				for (int x = 0; x < grid.width; x++)
				{
					char c = y < rows.Length && x < (rows[y] ?? "").Length ? rows[y][x] : '.';
					grid.GetGem(x, y).SetType(GemConfig.GetGemType(c == '.' ? ids[(x + 2 * y) % 4] : ids.First(i => i[0] == c)));
				}
			}
		}

		/// <summary>The clock runs out, TimeUp's animation ends; until the end screen shows.</summary>
		public static void EndRound()
		{
			Object.FindObjectOfType<TimeTracker>().ForceEnd();
			TimeUp timeUp = Grid.timeUp;
			Wait(() => timeUp.gameObject.activeSelf);
			timeUp.gameObject.SendMessage("OnAnimationComplete");
			Wait(() => GameObject.Find("UIGameOver") != null || GameObject.Find("UIMysteryBox") != null);
		}
	}
}
