using UnityEngine;

namespace M3
{
/// <summary>
/// Shown when the game does not have access to network.
/// </summary>
public class UINoNet : UIM3
{
    public void OnRetryClick()
    {
        Game.GetUIMgr().Show("UILoading");
        AltitudePlatformMgr.Instance.ApiGetAccessToken(OnGetAccessToken);
    }

    void OnGetAccessToken( bool isSuccess )
    {
        if ( isSuccess )
        {
            // In the editor, editorSkipsLogin skips Facebook setup and goes straight back to the splash.
            if ( Application.isEditor && FacebookConfig.GetInstance().editorSkipsLogin )
            {
                SwitchState();
            }
            else
            {
                FacebookSocial.Init(SwitchState);
            }
        }
        else
        {
            // After a failure only the loading screen closes, leaving this screen up for another
            // retry.
            Game.GetUIMgr().Hide("UILoading");
        }
    }

    /// <summary>
    /// The splash loaded again runs the whole start-up chain (version check, settings and ads,
    /// sync) before it goes on to Loading.
    /// </summary>
    void SwitchState()
    {
        Game.GetSceneMgr().Load("Splash");
    }
}
} /* namespace M3 */
