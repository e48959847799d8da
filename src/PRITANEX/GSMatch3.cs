/*
 * Game state for the match-three level. Enter loads the Match3 scene and subscribes to its load
 * event, and Exit unsubscribes. When the scene has loaded, the handler resumes play, shows the HUD
 * and initialises the gem pool and then the grid. A player who has not seen the tutorial also gets
 * the control tutorial, a hidden level kickoff object, and a grid with no mystery boxes that uses
 * the GemGridDesign resource.
 */
using UnityEngine;

namespace PRITANEX
{
    public class GSMatch3 : Altitude.Game.GameState
    {
        public GSMatch3(string _name) : base(_name)
        {

        }

        public override void Enter()
        {
            Altitude.Game.Util.Log("Inside " + GetName() + ":Enter");
            Game.GetSceneMgr().Load("Match3");
            Game.GetSceneMgr().OnSceneLoaded += OnSceneLoaded;
        }

        public override void Update()
        {

        }

        public override void Exit()
        {
            Game.GetSceneMgr().OnSceneLoaded -= OnSceneLoaded;
        }

        void OnSceneLoaded()
        {
            PauseTracker.Resume();

            Game.GetUIMgr().Show("UIHud");
            bool needsTutorial = !Player.GetInstance().GetHasSeenTutorial();
            if (needsTutorial)
            {
                Game.GetTutorialMgr().StartTutorial("Control");
                LevelKickoff kickoff = Object.FindObjectOfType<LevelKickoff>();
                if (null != kickoff && null != kickoff.gameObject)
                {
                    kickoff.gameObject.SetActive(false);
                }
                // The flag is set at once, so the tutorial setup happens only on the first Match3
                // load.
                Player.GetInstance().SetHasSeenTutorial(true);
            }

            GemPool pool = Object.FindObjectOfType<GemPool>();
            if (null != pool)
            {
                pool.Initialize();
            }

            GemGrid gemGrid = Object.FindObjectOfType<GemGrid>();
            if (null != gemGrid)
            {
                // needsTutorial was captured before the flag was set, so the grid overrides still
                // apply on this same run, and they are assigned before gemGrid.Initialize is
                // called.
                if (needsTutorial)
                {
                    gemGrid.mysteryBoxesToSpawn = 0;
                    gemGrid.design = Resources.Load<GemGridDesign>("GemGridDesign");
                }
                gemGrid.Initialize();
            }
        }
    }
}
