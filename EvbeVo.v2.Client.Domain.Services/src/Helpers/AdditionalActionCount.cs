/*
 * Count row of additional actions for one year, with a total and an executed count; two static
 * placeholder rows have zero counts, an empty Year and a localized message in Action.
 */
using EvbeVo.v2.Client.Localization;

namespace EvbeVo.v2.Client.Domain.Services.Helpers{
    public class AdditionalActionCount {
        public int Count { get; set; }
        public int CountExec { get; set; }
        public string Year { get; set; }
        public string Action { get; set; }
        public static AdditionalActionCount NoAdditionalActionsThisYear = new AdditionalActionCount { Count = 0, CountExec = 0, Year = string.Empty, Action = AppResources.NoExtraActionsThisYear };
        public static AdditionalActionCount NoOverdueAdditionalActions = new AdditionalActionCount { Count = 0, CountExec = 0, Year = string.Empty, Action = AppResources.NoOverdueAdditionalActions };
    }
}
