using EvbeVo.v2.Client.Controls.Behaviors;

namespace EvbeVo.v2.Client.ViewModels.Helpers
{
    /// <summary>
    /// Runs Command when the SfPullToRefresh event named by EventName (Refreshing) fires.
    /// </summary>
    public class SfPullToRefreshEventToCommandBehavior : EventToCommandBehavior
    {
    }
}
