using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Altitude.Game;

namespace M3
{
/// <summary>
/// The final scoreboard that shows at the end of a play session.
/// </summary>
public class UIGameOver : UIM3
{
    // The score tracker for this game.
    public ScoreTracker scoreTracker;

    // UI text to show the score and the currency rewarded for the score.
    public Text scoreText;
    public Text coinsText;
    public GameObject highScoreIndicator;
    public InfoClip highScoreSFX;

    /// <summary>
    /// syncAttempted lets only the first OnGainFocus save; later focus gains, such as returning
    /// from a popup, do not sync or award again.
    /// </summary>
    private bool syncAttempted = false;
    private int syncAttempts = 0;
    private int maxSyncAttempts = 5;

    /// <summary>
    /// Go to the main menu.
    /// </summary>
    public void OnMainMenuClick()
    {
        // Restart from the splash screen if the session is bad or the connection was lost.
        if ( Player.GetInstance().GetIsBadSession() )
        {
            Player.Destroy();
            // The next state is set before the Splash scene loads, so the state manager is in
            // Splash when the scene starts.
            Game.GetGameStateMgr().SetNextState("Splash");
            Game.GetSceneMgr().Load("Splash");
        }
        else if (Player.GetInstance().GetHasLostConnection())
        {
            Player.Destroy();
            Game.GetGameStateMgr().SetNextState("Splash");
            Game.GetSceneMgr().Load("Splash");
        }
        else
        {
            Game.GetUIMgr().Show("UILoading");
            Game.GetGameStateMgr().SetNextState("Menu");
        }
    }

    /// <summary>
    /// Play another game.
    /// </summary>
    public void OnPlayAgain()
    {
        // This reloads the current scene, so the game restarts without passing through the menu or
        // any energy check.
        Game.GetSceneMgr().Load(Application.loadedLevelName);
    }

    public override void OnGainFocus()
    {
        base.OnGainFocus();

        if ( null == scoreTracker )
        {
            return;
        }

        int score = scoreTracker.GetScore();
        int currency = ScoreConfig.GetCurrencyAward(score);

        if (scoreText != null)
        {
            scoreText.text = score.ToString();
        }

        if (coinsText != null)
        {
            coinsText.text = currency.ToString();
        }

        bool isHighScore = scoreTracker.GetIsHighScore();
        if ( highScoreIndicator != null )
        {
            highScoreIndicator.SetActive(isHighScore);
        }

        if ( isHighScore )
        {
            Game.GetAudioMgr().PlaySFX(highScoreSFX);
        }

        // Save player data, awarding coins and recording high score if necessary.
        if ( Player.GetInstance().GetIsBadSession() )
        {
            // A bad session is never synchronized, so its score and coins are not saved.
            return;
        }

        if ( syncAttempted )
        {
            return;
        }

        syncAttempted = true;
        syncAttempts = 0;

        Game.GetUIMgr().Show("UILoading");
        StartCoroutine(Synchronize());
    }

    IEnumerator Synchronize()
    {
        // Each attempt waits half a second first, so five failures take about 2.5 seconds of
        // waiting plus the time the calls take.
        yield return new WaitForSeconds(0.5f);

        ++syncAttempts;
        Player.GetInstance().Synchronize(OnPlayerSynchronize);
    }

    private void OnPlayerSynchronize(bool isSuccess)
    {
        if ( isSuccess )
        {
            Game.GetUIMgr().Hide("UILoading");
        }
        else
        {
            // syncAttempts is incremented before each call, so attempts 1 to 4 retry and the 5th
            // failure stops.
            if ( syncAttempts < maxSyncAttempts )
            {
                Util.LogError("Unable to save player data. Retrying. Attempt {0}", syncAttempts);
                StartCoroutine(Synchronize());
            }
            else
            {
                Util.Log("Player lost connection");
                // After this flag is set, the main menu button restarts from Splash instead of
                // going to Menu.
                Player.GetInstance().SetHasLostConnection(true);

                Game.GetUIMgr().Hide("UILoading");
            }
        }
    }
}
} /* namespace M3 */
