using EvbeVo.v2.Client.Controls.Behaviors;

namespace EvbeVo.v2.Client.ViewModels.Helpers
{
    /// <summary>
    /// Runs Command with the event's arguments when the SfSchedule event named by EventName fires
    /// (CellTapped, MonthInlineAppointmentTapped, OnAppointmentLoadedEvent).
    /// </summary>
    public class SfScheduleEventToCommandBehaviour : EventToCommandBehavior
    {
    }
}
