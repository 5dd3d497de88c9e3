using EvbeVo.v2.Client.Controls.Behaviors;

namespace EvbeVo.v2.Client.ViewModels.Helpers
{
    /// <summary>
    /// Runs Command with the event's arguments when the SfListView event named by EventName fires
    /// (ItemTapped hands the command an ItemTappedEventArgs).
    /// </summary>
    public class SfListViewEventToCommandBehavior : EventToCommandBehavior
    {
    }
}
