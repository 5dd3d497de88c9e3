/*
 * Row model for a temporary replacement: number, category, kind, service order id, replacement
 * text and location path, all strings.
 */
namespace EvbeVo.v2.Client.Domain.Services.Helpers {
    public class TemporaryCount {
        public string Number { get; set; }
        public string Category { get; set; }
        public string Kind { get; set; }
        public string ServiceOrderId { get; set; }
        public string TemporaryReplacement { get; set; }
        public string LocationPath { get; set; }
    }
}
