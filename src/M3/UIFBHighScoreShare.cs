/*
 * Lets the player post their high score as a Facebook feed post. OnEnable formats the configured
 * highScorePost description with the player's high score into descriptionText. OnSubmitClick posts
 * the typed message and that text, and shows UILoading until OnPostFeed hides it and shows the
 * success or fail window. Both methods stop silently when the config or its highScorePost is
 * missing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace M3
{
/// <summary>
/// UI showing the player's high score (or score from last game played) and allows player to share on Facebook.
/// </summary>
public class UIFBHighScoreShare : UIM3
{
    // The message the user wants to send.
    [Header("Internals")]
    public InputField messageInputField;

    public Text descriptionText;

    /// <summary>
    /// The description posted is whatever descriptionText shows at that moment, which is the text
    /// OnEnable formatted.
    /// </summary>
    public void OnSubmitClick()
    {
        FacebookConfig config = FacebookConfig.GetInstance();
        if ( null == config )
        {
            return;
        }

        FacebookConfig.FeedPost post = config.highScorePost;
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
            Game.GetUIMgr().Hide("UIFBHighScoreShare");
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

        FacebookConfig.FeedPost feedPost = config.highScorePost;
        if (feedPost == null)
        {
            return;
        }

        int highscore = Player.GetInstance().GetHighScore();

        if (descriptionText)
        {
            descriptionText.text = string.Format(feedPost.description, highscore);
        }
    }
}
} /* namespace M3 */
