/*
 * Pairs an id with a count that may be null.
 */
namespace EvbeVo.v2.Client.Domain.Services.Helpers {
    public class UnitsPerServiceOrder {
        public string Id { get; set; }
        public int? Count { get; set; }
    }
}
