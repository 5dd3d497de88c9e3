/*
 * Row model pairing a category and Soort with planned and executed counts.
 */
namespace EvbeVo.v2.Client.Domain.Services.Helpers {
    public class ServiceOrderCount {
        public string Category { get; set; }
        public string Soort { get; set; }
        public int Planned { get; set; }
        public int NumberExecuted { get; set; }
    }
}
