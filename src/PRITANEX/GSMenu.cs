/*
 * Menu state. Enter starts loading the Menu scene, and Update polls the scene manager until
 * loading ends, then runs Load once. Load routes the player to one of four places. A showing
 * tutorial leads to the store. A player whose gates are unchecked goes to the registration or
 * Facebook gates. A due subcheck leads into the tutorial and subscription flow. Otherwise the main
 * menu is shown, and the inbox tutorial may start once.
 */
using UnityEngine;

namespace PRITANEX
{
    public class GSMenu : Altitude.Game.GameState
    {
        /// <summary>
        /// True from Enter until Load has run, so Load fires once per entry into this state.
        /// </summary>
        bool isLoading;

        public GSMenu(string _name) : base(_name)
        {

        }

        public override void Enter()
        {
            Altitude.Game.Util.Log("Inside " + GetName() + ":Enter");
            Game.GetSceneMgr().Load("Menu");
            isLoading = true;
        }

        public override void Update()
        {
            if (isLoading)
            {
                if (!Game.GetSceneMgr().IsLoading())
                {
                    Load();
                    isLoading = false;
                }
            }
        }

        public override void Exit()
        {

        }

        void Load()
        {
            if (Game.GetTutorialMgr().IsTutorialShowing())
            {
                Game.GetUIMgr().Show("UIStore");
            }
            else
            {
                Player player = Player.GetInstance();

                // Gates unchecked: with SkipGates set, registration is skipped and the flow jumps
                // to the Facebook check. Otherwise the validation status decides.
                if (!player.gatesChecked)
                {
                    if (PlatformConfig.SkipGates)
                    {
                        Altitude.Game.Util.Log("skipping RegisterPlayer");
                        GameFlow.FacebookCheck();
                    }
                    else
                    {
                        RegistrationCheck();
                    }
                }
                else if (player.NeedsSubcheck)
                {
                    Altitude.Game.Util.Log("We need to perform a subcheck, since we haven't done a subcheck within the prescribed interval.");
                    GameFlow.TutorialCheck();
                }
                else
                {
                    Game.GetUIMgr().Show("UIMenu");

                    // Starts only for a player who finished the main tutorial and has seen neither
                    // the inbox nor its tutorial. The flag is set at once, so it does not start
                    // again.
                    if (player.GetHasSeenTutorial() && !player.GetHasSeenInbox() && !player.GetHasSeenInboxTutorial())
                    {
                        Game.GetTutorialMgr().StartTutorial("Inbox");
                        player.SetHasSeenInboxTutorial(true);
                    }
                }
            }
        }

        /// <summary>
        /// A validated player moves on to the Facebook check. Otherwise the register gate UI is
        /// shown and the flow waits there.
        /// </summary>
        void RegistrationCheck()
        {
            if (Player.GetInstance().GetIsValidated())
            {
                Altitude.Game.Util.Log("Player is already validated. Skipping to Facebook gate");
                GameFlow.FacebookCheck();
            }
            else
            {
                Altitude.Game.Util.Log("Player is not yet validated. Showing Register gate");
                Game.GetUIMgr().Show("UIRegisterGate");
            }
        }
    }
}
