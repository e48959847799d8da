using UnityEngine;

namespace M3
{
/// <summary>
/// The menu that shows when gameplay paused.
/// </summary>
public class UIPause : UISettings
{
    /// <summary>
    /// The back to main menu button was clicked.
    /// </summary>
    public void OnMainMenuClick()
    {
        // Show confirmation before exiting through main menu.
        Game.GetUIMgr().Show("UIConfirmExit");
    }

    /// <summary>
    /// The continue button was clicked.
    /// </summary>
    public void OnContinueClick()
    {
        PauseTracker.Resume();
        Game.GetUIMgr().Hide("UIPause");
    }
}
} /* namespace M3 */
