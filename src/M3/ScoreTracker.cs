using UnityEngine;
using UnityEngine.Events;

namespace M3
{
/// <summary>
/// Keeps the score of the round and, at its end, records the high score and awards the coins.
/// </summary>
public class ScoreTracker : MonoBehaviour
{
    /// <summary>
    /// Wraps the serialized UnityEvent so code listeners and inspector-wired ones share one list.
    /// </summary>
    public event UnityAction OnScoreChanged
    {
        add { onScoreChanged.AddListener(value); }
        remove { onScoreChanged.RemoveListener(value); }
    }

    [SerializeField]
    private UnityEvent onScoreChanged = new UnityEvent();

    private int score;
    private bool isHighScore;

    public int GetScore()
    {
        return score;
    }

    /// <summary>
    /// Whether the kept score beat the player's previous high score.
    /// </summary>
    public bool GetIsHighScore()
    {
        return isHighScore;
    }

    public void AddScore(int amount)
    {
        score += amount;
        onScoreChanged.Invoke();
    }

    /// <summary>
    /// Called once at the round end: records a new high score on the player and adds the coins the
    /// score earns.
    /// </summary>
    public void KeepScore()
    {
        Player player = Player.GetInstance();

        isHighScore = score > player.GetHighScore();
        if (isHighScore)
        {
            player.SetHighScore(score);
        }

        int coins = ScoreConfig.GetCurrencyAward(score);
        if (coins > 0)
        {
            player.AddCoins(coins);
            Game.GetAuditMgr().Log(coins, player.GetCoins(), AuditItemCode.Coin, AuditEventCode.MatchReward);
        }
    }
}
} /* namespace M3 */
