/*
 * A static chain of entry checks that runs after the menu loads. It goes through the Facebook
 * gate, the tutorial check, the subscription check, the player data load and the notification
 * check, and each step calls the next from its callback. Many branches end by showing a named UI
 * screen and wait for the player there. Others clear the session and return to the register gate,
 * or tear down the player and go back to Splash. UILoading is shown before the subscription,
 * player load and notification waits and hidden in their callbacks.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Altitude.Game;

namespace PRITANEX
{
    public class GameFlow
    {

        /// <summary>
        /// In the editor a config flag can skip the gate. Otherwise an existing login, which is
        /// always reported on the Windows player, goes straight to TutorialCheck.
        /// </summary>
        public static void FacebookCheck()
        {
            if (Application.isEditor && FacebookConfig.GetInstance().editorSkipsLogin)
            {
                Util.Log("Skipping Facebook gate on editor");
                TutorialCheck();
            }
            else
            {
                if (FacebookSocial.IsLoggedIn())
                {
                    Util.Log("Already logged-in to Facebook. Skipping gate");
                    TutorialCheck();
                }
                else
                {
                    Util.Log("Showing Facebook gate");
                    Game.GetUIMgr().Show("UIFBGate");
                }
            }
        }

        public static void ProcessSubCheckResponse(AltitudePlatformMgr.SubCheckResponse response)
        {
            // The subcheck time is recorded before branching, so every answer, Failed included,
            // counts as a subcheck. Trial, promo and perk answers mark the gates as checked and
            // show an information screen. Insufficient load and failure show a screen without
            // marking them. Not subscribed moves on to the carrier check.
            Player.GetInstance().UpdateLastSubcheckTime();

            switch (response)
            {
                case AltitudePlatformMgr.SubCheckResponse.StartedTrial:
                    Player.GetInstance().gatesChecked = true;
                    Game.GetUIMgr().Show("UITrialGate");
                    break;
                case AltitudePlatformMgr.SubCheckResponse.InsufficientLoad:
                    Game.GetUIMgr().Show("UIInsufficientLoad");
                    break;
                case AltitudePlatformMgr.SubCheckResponse.NotSubscribed:
                    CheckTelco();
                    break;
                case AltitudePlatformMgr.SubCheckResponse.TrialOngoing:
                    Player.GetInstance().gatesChecked = true;
                    Game.GetUIMgr().Show("UITrialOnGoing");
                    break;
                case AltitudePlatformMgr.SubCheckResponse.SessionExpired:
                    // An expired session is cleared and the player goes back to registration.
                    AltitudePlatformMgr.Instance.ClearSession();
                    Game.GetUIMgr().Show("UIRegisterGate");
                    break;
                case AltitudePlatformMgr.SubCheckResponse.PerkActive:
                    Player.GetInstance().gatesChecked = true;
                    Game.GetUIMgr().Show("UIFreeAccess");
                    break;
                case AltitudePlatformMgr.SubCheckResponse.IsUnderPromo:
                    Player.GetInstance().gatesChecked = true;
                    Game.GetUIMgr().Show("UIPromoOnGoing");
                    break;
                case AltitudePlatformMgr.SubCheckResponse.Failed:
                    Game.GetUIMgr().Show("UISubCheckFail");
                    break;

                // Any unlisted answer, such as the Subscribed answer that SubscriptionCheck passes
                // when gates are skipped, counts as access granted.
                default:
                    Player.GetInstance().gatesChecked = true;

                    if (!Player.GetInstance().GetIsLoaded() || Player.GetInstance().GetIsTutorialLoaded())
                    {
                        // if not loaded, or is tutorial's player data, then load properly
                        LoadPlayerData();
                    }
                    else
                    {
                        // nothing has changed so just do success sequence
                        OnLoadPlayerData(Player.LoadResponse.Success);
                    }
                    break;
            }
        }

        /// <summary>
        /// A player who has not seen the tutorial gets a load with no callback and the menu at
        /// once, without the subscription check.
        /// </summary>
        public static void TutorialCheck()
        {
            if (Player.GetInstance().GetHasSeenTutorial())
            {
                SubscriptionCheck();
            }
            else
            {
                Player.GetInstance().Load(null);
                Game.GetUIMgr().HideAllUI();
                Game.GetUIMgr().Show("UIMenu");
            }
        }

        public static void LoadPlayerData()
        {
            Game.GetUIMgr().Show("UILoading");
            Player.GetInstance().Load(OnLoadPlayerData);
        }

        public static void ConnectionLost()
        {
            Util.Log("Player lost connection");
            Player.GetInstance().SetHasLostConnection(true);

            // The player singleton is destroyed, then both the state machine and the scene manager
            // are pointed at Splash.
            Player.Destroy();

            Game.GetGameStateMgr().SetNextState("Splash");
            Game.GetSceneMgr().Load("Splash");
        }

        #region TELCO CHECK
        public static void CheckTelco()
        {
            AltitudePlatformMgr.Instance.ApiCheckTelco(OnCheckTelco);
        }
        /// <summary>
        /// Treats the raw response text as a carrier name. One value opens the in-app subscribe
        /// gate and two others open the standard subscribe gate. Any other text is only logged. A
        /// null request, a null response or empty text shows no new screen.
        /// </summary>
        public static void OnCheckTelco(HTTP.Request callback)
        {
            if (callback != null)
            {
                HTTP.Response response = callback.response;
                if (response != null)
                {
                    string str = response.Text;
                    if (!string.IsNullOrEmpty(str))
                    {
                        if (str.Equals("globe"))
                        {
                            Game.GetUIMgr().Show("UISubscribeGateInApp");
                        }
                        else if (str.Equals("smart") || str.Equals("sun"))
                        {
                            Game.GetUIMgr().Show("UISubscribeGate");
                        }
                        Debug.Log("Telco: " + str);
                    }
                }
            }
        }

        public static void ProcessCodeRedeemResponse(HTTP.Request r)
        {
        }
        #endregion TELCO CHECK

        #region SUBSCRIPTION CHECK
        static void SubscriptionCheck()
        {
            if (PlatformConfig.SkipGates)
            {
                Util.Log("Skipping subscription check");
                OnSubscriptionCheck(AltitudePlatformMgr.SubCheckResponse.Subscribed);
            }
            else
            {
                Game.GetUIMgr().Show("UILoading");
                // The player's MIN and PlatformConfig's forced parameters are sent.
                // OnSubscriptionCheck hides the loading screen before processing the answer.
                AltitudePlatformMgr.Instance.ApiCheckSubscription(Player.GetInstance().GetMIN(),
                    OnSubscriptionCheck, PlatformConfig.ForcedParameters);
            }
        }

        static void OnSubscriptionCheck(AltitudePlatformMgr.SubCheckResponse response)
        {
            Game.GetUIMgr().Hide("UILoading");
            ProcessSubCheckResponse(response);
        }
        #endregion SUBSCRIPTION CHECK

        #region PLAYER LOAD
        /// <summary>
        /// Success moves on to notifications. Failure is handled as a lost connection. An expired
        /// session is cleared and the player returns to registration.
        /// </summary>
        static void OnLoadPlayerData(Player.LoadResponse response)
        {
            Game.GetUIMgr().Hide("UILoading");

            switch (response)
            {
                case Player.LoadResponse.Success:
                    CheckForNotifications();
                    break;
                case Player.LoadResponse.Failure:
                    Util.LogError("Failed to load player data.");
                    ConnectionLost();
                    break;
                case Player.LoadResponse.SessionExpired:
                    Util.LogError("Session expired.");
                    AltitudePlatformMgr.Instance.ClearSession();
                    Game.GetUIMgr().Show("UIRegisterGate");
                    break;
            }
        }
        #endregion PLAYER LOAD

        #region NOTIFICATIONS CHECK
        static void CheckForNotifications()
        {
            Game.GetUIMgr().Show("UILoading");
            Player.GetInstance().CheckForNotifications(OnCheckForNotifications);
        }

        /// <summary>
        /// The menu is shown whether or not notifications arrived. Only on success may the inbox
        /// tutorial start, under the same conditions GSMenu uses.
        /// </summary>
        static void OnCheckForNotifications(bool isSuccess)
        {
            Game.GetUIMgr().Hide("UILoading");
            Game.GetUIMgr().HideAllUI();
            Game.GetUIMgr().Show("UIMenu");

            if (!isSuccess)
            {
                Util.LogWarning("Failed to retrieve notifications.");
                return;
            }

            Player player = Player.GetInstance();
            if (player.GetHasSeenTutorial() && !player.GetHasSeenInbox() && !player.GetHasSeenInboxTutorial())
            {
                Game.GetTutorialMgr().StartTutorial("Inbox");
                player.SetHasSeenInboxTutorial(true);
            }
        }
        #endregion NOTIFICATIONS CHECK
    }
}
