/*
 * Row model holding an action, a count and a year, all settable.
 */
namespace EvbeVo.v2.Client.Domain.Services.Helpers {
    public class AdditionalActionsExecutedCount {
        public string Action { get; set; }
        public int Count { get; set; }
        public string Year { get; set; }
    }
}
