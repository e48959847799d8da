/*
 * Drives the mystery box. After the opening animation it waits waitAfterOpen seconds, shows
 * UILoading and requests a box result from the platform. The callback picks the reward. The
 * tutorial gets a fixed reward, a response without the Real flag gets a random configured reward,
 * and otherwise the prize is real-world and nothing is granted. It flags the session as bad when
 * Subbed is absent, grants any currency, and opens UIMysteryBoxResult, which reads the
 * rewardToDisplay set here.
 */
using UnityEngine;
using System.Collections;

namespace M3
{
/// <summary>
/// Main interface for the mystery box UI.
/// </summary>
public class UIMysteryBox : UIM3
{
    public UIMysteryBoxResult mysteryBoxResultUI;

    /// <summary>
    /// Seconds between the box opening and the request, 5 by default.
    /// </summary>
    public float waitAfterOpen = 5f;

    /// <summary>
    /// Called after the box has opened in the UI.
    /// </summary>
    public void OnMysteryBoxOpened()
    {
        StartCoroutine( GetMysteryBoxData() );
    }

    void OnMysteryBoxRetrieved( AltitudePlatformMgr.MysteryBoxResponse response )
    {
        Player player = Player.GetInstance();

        int rewardAmount = 0;
        CostType rewardType = CostType.Coin;

        // The tutorial branch leaves rewardToDisplay as it is, because UIMysteryBoxResult reads
        // the tutorial reward from config itself.
        if ( Game.GetTutorialMgr().IsTutorialShowing() )
        {
            MysteryBoxConfig.TutorialReward tutorialReward = MysteryBoxConfig.Instance.tutorialReward;
            rewardAmount = tutorialReward.amount;
            rewardType = tutorialReward.currency;
        }

        else if ((response & AltitudePlatformMgr.MysteryBoxResponse.Real) == 0)
        {
            // This reward is both granted below and handed to the result window, so the two always
            // match.
            MysteryBoxConfig.Reward reward = MysteryBoxConfig.Instance.GetRandomReward();

            rewardAmount = reward.amount;
            rewardType = reward.currency;

            if ( mysteryBoxResultUI != null )
            {
                mysteryBoxResultUI.rewardToDisplay = reward;
            }
        }
        else if ( mysteryBoxResultUI != null )
        {
            // A real-world prize: no reward left from an earlier box.
            mysteryBoxResultUI.rewardToDisplay = null;
        }

        // Mark the session as bad if the player is not subscribed.
        if ((response & AltitudePlatformMgr.MysteryBoxResponse.Subbed) == 0)
        {
            // A bad session makes UIGameOver skip saving, and its main menu button goes back to
            // the splash.
            Player.GetInstance().SetIsBadSession(true);
        }

        // Award the reward.
        if (rewardAmount > 0)
        {
            // A real-world prize leaves rewardAmount at 0 and grants nothing. Any other type not
            // listed also grants nothing, but the result window still opens.
            switch (rewardType)
            {
                case CostType.Coin:
                    player.AddCoins(rewardAmount);
                    Game.GetAuditMgr().Log(rewardAmount, player.GetCoins(), AuditItemCode.Coin, AuditEventCode.MysteryBoxReward);
                    break;

                case CostType.Energy:
                    // Energy is set to the current value plus the reward, e.g. 3 + 2 gives 5.
                    player.SetEnergy( player.GetEnergy() + rewardAmount );
                    Game.GetAuditMgr().Log(rewardAmount, player.GetEnergy(), AuditItemCode.Energy, AuditEventCode.MysteryBoxReward);
                    break;

                case CostType.Gem:
                    player.AddGems(rewardAmount);
                    Game.GetAuditMgr().Log(rewardAmount, player.GetGems(), AuditItemCode.Gem, AuditEventCode.MysteryBoxReward);
                    break;
            }
        }

        // Hides the UILoading that GetMysteryBoxData showed before the request.
        Game.GetUIMgr().Hide("UILoading");
        Game.GetUIMgr().Show("UIMysteryBoxResult");
    }

    IEnumerator GetMysteryBoxData()
    {
        yield return new WaitForSeconds( waitAfterOpen );

        Game.GetUIMgr().Show("UILoading");
        AltitudePlatformMgr.Instance.ApiGetMysteryBox(
            Player.GetInstance().GetMIN(), OnMysteryBoxRetrieved, PlatformConfig.ForcedMboxParameters);
    }
}
} /* namespace M3 */
