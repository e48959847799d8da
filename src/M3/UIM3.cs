using Altitude.Game;

namespace M3
{
/// <summary>
/// The base UI window for all UIs in this sample.
/// </summary>
public class UIM3 : UIWindow
{
    public override void OnShowFinished()
    {
        base.OnShowFinished();

        if ( Game.GetAnalyticsMgr() != null )
        {
            // A "Screen" event is logged with the GameObject name, so renaming a window object
            // changes its analytics name.
            Game.GetAnalyticsMgr().LogEvent( new AnalyticsEvent("Screen", this.name) );
        }
    }
}
} /* namespace M3 */
