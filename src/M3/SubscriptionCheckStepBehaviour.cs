/*
 * Checks the player's subscription. When PlatformConfig.SkipGates is set, it answers Subscribed at
 * once. Otherwise it shows the loading UI and calls the platform API with the value of GetMIN().
 * Both paths end in OnCheckSubscription, which hides the loading and store windows, advances the
 * tutorial and then passes the response to GameFlow.
 */
using UnityEngine;

namespace M3
{
	public class SubscriptionCheckStepBehaviour : TutorialStepBehaviour 
	{
		public override void OnEnter()
		{
			base.OnEnter();
            
            if (PlatformConfig.SkipGates)
            {
                OnCheckSubscription(AltitudePlatformMgr.SubCheckResponse.Subscribed);
            }
            else {
                Game.GetUIMgr().Show("UILoading");

                AltitudePlatformMgr.Instance.ApiCheckSubscription(Player.GetInstance().GetMIN(), OnCheckSubscription, PlatformConfig.ForcedParameters);
            }
		}
        
        void OnCheckSubscription(AltitudePlatformMgr.SubCheckResponse response)
        {
            Game.GetUIMgr().Hide("UILoading");
            
            Game.GetUIMgr().Hide("UIStore");
            
            // Advancing comes before the response is processed, so whatever GameFlow does with the
            // response runs after the step has moved on.
            Game.GetTutorialMgr().NextStep();

            GameFlow.ProcessSubCheckResponse(response);
        }
	}
}
