/*
 * Lets the player post the score of the game just played, plus the currency it earned, as a
 * Facebook feed post. OnEnable reads the score from scoreTracker and the currency from
 * ScoreConfig.GetCurrencyAward, then formats both into descriptionText through scorePost's
 * description. OnSubmitClick posts the typed message and that text, with UILoading shown until
 * OnPostFeed hides it and shows the success or fail window.
 */
using UnityEngine;
using UnityEngine.UI;

namespace M3
{
/// <summary>
/// UI showing the player's high score (or score from last game played) and allows player to share on Facebook.
/// </summary>
public class UIFBScoreShare : UIM3
{
    // References to ScoreTracker.
    [Header("References")]
    public ScoreTracker scoreTracker;

    // The message the user wants to send.
    [Header("Internals")]
    public InputField messageInputField;

    public Text descriptionText;

    public void OnSubmitClick()
    {
        FacebookConfig config = FacebookConfig.GetInstance();
        if ( null == config )
        {
            return;
        }

        FacebookConfig.FeedPost post = config.scorePost;
        if ( post == null )
        {
            return;
        }

        Game.GetUIMgr().Show("UILoading");
        FacebookSocial.PostFeed(messageInputField.text, descriptionText.text, post, OnPostFeed);
    }

    /// <summary>
    /// Only success hides this window; on failure it stays open beneath UIFBShareFail.
    /// </summary>
    private void OnPostFeed(bool isSuccess)
    {
        Game.GetUIMgr().Hide("UILoading");

        if (isSuccess)
        {
            Game.GetUIMgr().Hide("UIFBScoreShare");
            Game.GetUIMgr().Show("UIFBShareSuccess");
        }
        else
        {
            Game.GetUIMgr().Show("UIFBShareFail");
        }
    }

    private void OnEnable()
    {
        FacebookConfig config = FacebookConfig.GetInstance();
        if ( null == config )
        {
            return;
        }

        FacebookConfig.FeedPost feedPost = config.scorePost;
        if ( feedPost == null )
        {
            return;
        }

        // With no tracker assigned the score is 0, and that 0 still goes through the currency
        // award and formatting.
        int score = null != scoreTracker ? scoreTracker.GetScore() : 0;
        int currency = ScoreConfig.GetCurrencyAward(score);

        if (descriptionText)
        {
            // {0} takes the score and {1} the currency, e.g. "Scored {0}, won {1} coins" with 500
            // and 5 gives "Scored 500, won 5 coins".
            descriptionText.text = string.Format(feedPost.description, score, currency);
        }
    }
}
} /* namespace M3 */
