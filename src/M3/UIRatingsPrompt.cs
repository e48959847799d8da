/*
 * Opens the configured feedback URL when the ratings button is tapped.
 */
using UnityEngine;

namespace M3
{
public class UIRatingsPrompt : UIM3
{
    public string feedbackURL;

	public void OnRatingsClick()
    {
        Application.OpenURL(feedbackURL);
    }
}
} /* namespace M3 */
