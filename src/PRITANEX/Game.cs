/*
 * A persistent singleton MonoBehaviour that owns the game's managers and exposes them through
 * static getters. Awake keeps the first instance across scene loads and creates its managers, and
 * it destroys any later duplicate. Start registers the four game states and initialises analytics
 * and audit. Each frame it updates the state machine, then tutorials, then scene loading. After
 * each level load it refreshes the UI manager's list.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Altitude.Game;

namespace PRITANEX
{
	public class Game : MonoBehaviour
	{
		/// <summary>
		/// Set by the first Awake. Every static getter goes through Instance, so they depend on
		/// Awake having run.
		/// </summary>
		static Game instance = null;
		SceneMgr sceneMgr;
		GameStateMgr gameStateMgr;
		UIMgr uiMgr;
		AudioMgr audioMgr;
		TutorialMgr tutorialMgr;
		AnalyticsMgr analyticsMgr;
		AuditMgr auditMgr;

		[SerializeField]
		UnityEvent onSocialInit;

		/// <summary>
		/// Exposes the serialized UnityEvent as a C# event, so code can add listeners at runtime
		/// next to those set in the Inspector.
		/// </summary>
		public event UnityAction OnSocialInit { add { onSocialInit.AddListener(value); } remove { onSocialInit.RemoveListener(value); } }

		public static Game Instance()
		{
			if (!Game.instance)
			{
				// should actually not reach this stage. Just in case.
				Util.Log("Game class not created yet");
			}
			return Game.instance;
		}

		public static TutorialMgr GetTutorialMgr()
		{
			return Instance().tutorialMgr;
		}

		public static SceneMgr GetSceneMgr()
		{
			return Instance().sceneMgr;
		}

		public static GameStateMgr GetGameStateMgr()
		{
			return Instance().gameStateMgr;
		}

		public static UIMgr GetUIMgr()
		{
			return Instance().uiMgr;
		}

		public static AudioMgr GetAudioMgr()
		{
			return Instance().audioMgr;
		}

		public static AnalyticsMgr GetAnalyticsMgr()
		{
			return Instance().analyticsMgr;
		}

		public static AuditMgr GetAuditMgr()
		{
			return Instance().auditMgr;
		}

		void Awake()
		{
			if (Game.instance == null)
			{
				Game.instance = this;
				DontDestroyOnLoad(gameObject);

				sceneMgr = new SceneMgr();
				gameStateMgr = new GameStateMgr();
				uiMgr = new UIMgr();
				audioMgr = new AudioMgr();
				tutorialMgr = new TutorialMgr();
				analyticsMgr = new AnalyticsMgr();
				auditMgr = new AuditMgr();
			}
			else
			{
				// A second Game, for example from loading a scene that contains one, destroys
				// itself, so only the first instance and its managers remain.
				Destroy(gameObject);
			}
		}

		void Start()
		{
			InitGameStates();
			InitAnalyticsMgr();
			InitAuditMgr();
		}

		void InitGameStates()
		{
			if (gameStateMgr != null)
			{
				Util.Log("Adding states");

				// These names are the keys that SetNextState and GameFlow use, such as "Menu" and
				// "Splash".
				gameStateMgr.AddState(new GSSplash("Splash"));
				gameStateMgr.AddState(new GSLoading("Loading"));
				gameStateMgr.AddState(new GSMenu("Menu"));
				gameStateMgr.AddState(new GSMatch3("Match3"));
			}
		}

		void InitAnalyticsMgr()
		{
			if (analyticsMgr != null)
			{
                analyticsMgr.Add(AnalyticsMgr.Type.GoogleAnalytics);
                analyticsMgr.Add(AnalyticsMgr.Type.Swrve);
                analyticsMgr.Init();
			}
		}

		void InitAuditMgr()
		{
			if (auditMgr != null)
			{
				auditMgr.Load();
			}
		}

		void Update()
		{
			if (gameStateMgr != null)
			{
				gameStateMgr.Update();
			}

			if (tutorialMgr != null)
			{
				tutorialMgr.UpdateBehaviour();
			}

			if (sceneMgr != null)
			{
				sceneMgr.Update();
			}
		}
		/// <summary>
		/// Unity's legacy callback for a finished level load. It moves this object to sibling index
		/// 1 and rebuilds the UI manager's list for the new scene.
		/// </summary>
		void OnLevelWasLoaded(int level)
		{
			transform.SetSiblingIndex(1);

			if (uiMgr != null)
			{
				uiMgr.RefreshUIList();
			}
		}
	}

}
