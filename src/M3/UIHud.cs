using System;
using UnityEngine;
using UnityEngine.UI;

namespace M3
{
/// <summary>
/// The UI that shows during gameplay.
/// </summary>
public class UIHud : UIM3
{
    // References to trackers for score, time, and moves used during a game.
    public ScoreTracker scoreTracker;
    public TimeTracker timeTracker;

    // Format string used to update the score text.
    public string scoreTextFormat = "Score: {0}";

    // Format string used to update the time text.
    public string timeTextFormat = "{0}";

    // References to UI elements to show score, time, and moves.
    public Text scoreText;
    public Text timeText;
    public Text coinText;
    public Button shuffleButton;
    public ProgressBar timeProgressBar;

    private int shufflesPerformed;
    public int shufflesAllowed = 1;

    public override void Start()
    {
        base.Start();

        if (scoreTracker != null)
        {
            // The handlers are removed in OnDestroy, so the trackers keep no reference to a
            // destroyed HUD.
            scoreTracker.OnScoreChanged += OnScoreChanged;
        }

        if (timeTracker != null)
        {
            timeTracker.OnTimeChanged += OnTimeChanged;
        }

        BoostsSelected boosts = BoostsSelected.GetCurrent();

        if ( boosts != null )
        {
            bool isShuffleActive = boosts.IsBoostActive(BoostType.Shuffle);
            // The boosts object may come from a scene that has since been unloaded; the shuffle
            // button is shown only when the Shuffle boost is active.
            shuffleButton.gameObject.SetActive(isShuffleActive);
            shuffleButton.onClick.AddListener(OnShuffleClicked);
        }
    }

    public override void OnDestroy()
    {
        if (scoreTracker != null)
        {
            scoreTracker.OnScoreChanged -= OnScoreChanged;
        }

        if (timeTracker != null)
        {
            timeTracker.OnTimeChanged -= OnTimeChanged;
        }

    }

    /// <summary>
    /// The pause button was clicked.
    /// </summary>
    public void OnPauseClicked()
    {
        PauseTracker.Pause();
        Game.GetUIMgr().Show("UIPause");
    }

    /// <summary>
    /// The score has changed. Update the UI.
    /// </summary>
    void OnScoreChanged()
    {
        if (null == scoreTracker)
        {
            return;
        }

        if (scoreText != null)
        {
            scoreText.text = string.Format(scoreTextFormat, scoreTracker.GetScore());
        }

        // Update currency UI.
        if ( coinText != null )
        {
            // The coin count is recomputed from the full score on each change, so it always
            // matches the award shown on game over.
            int coins = ScoreConfig.GetCurrencyAward(scoreTracker.GetScore());
            coinText.text = coins.ToString();
        }
    }

    /// <summary>
    /// The time has changed. Update the UI.
    /// </summary>
    void OnTimeChanged(float remainingTime)
    {
        if (timeTracker == null)
        {
            return;
        }

        if (timeText != null)
        {
            // Rounding up means 0.2 seconds left shows as 0:01, and 0:00 shows only when no time
            // remains.
            int secondsRemaining = Mathf.CeilToInt(remainingTime);
            TimeSpan timeSpan = TimeSpan.FromSeconds(secondsRemaining);
            // Only Minutes and Seconds are used, so times of an hour or more lose the hours, e.g.
            // 3725 s shows as 2:05.
            timeText.text = string.Format("{0}:{1:00}", timeSpan.Minutes, timeSpan.Seconds);
        }

        if (timeProgressBar != null)
        {
            // The bar fraction is remaining over starting time, e.g. 30 of 60 gives 0.5; a
            // starting time of 0 gives NaN or Infinity.
            timeProgressBar.SetValue(remainingTime/timeTracker.GetStartingTime());
        }
    }

    void Update()
    {
        Animator animator = timeProgressBar != null ? timeProgressBar.GetComponent<Animator>() : null;
        if (timeTracker != null && timeTracker.gameObject.activeInHierarchy && animator != null)
        {
            animator.SetFloat("SecondsLeft", timeTracker.GetRemainingTime());
        }
    }

    void OnShuffleClicked()
    {
        ++shufflesPerformed;
        // With the default shufflesAllowed of 1, the button is hidden after the first tap.
        if (shufflesPerformed >= shufflesAllowed)
        {
            if (shuffleButton != null)
            {
                shuffleButton.gameObject.SetActive(false);
            }
        }
    }
}
} /* namespace M3 */
