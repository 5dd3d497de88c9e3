/*
 * Row model for follow-ups, combining display columns for one follow-up (number, category, kind,
 * type, remark, action, location path) with a per-year total held under Id, Omschrijving and Jaar.
 */
namespace EvbeVo.v2.Client.Domain.Services.Helpers {
    public class FollowupCount {
        public string Number { get; set; }
        public string Category { get; set; }
        public string Kind { get; set; }
        public string Type { get; set; }
        public string Remark { get; set; }
        public string FollowupAction { get; set; }
        public string LocationPath { get; set; }
        /// <summary>
        /// Per additional action and year (ServiceOrderService.GetFollowupsCounts).
        /// </summary>
        public System.Guid Id { get; set; }
        public string Omschrijving { get; set; }
        public int Jaar { get; set; }
        public int Total { get; set; }
    }
}
