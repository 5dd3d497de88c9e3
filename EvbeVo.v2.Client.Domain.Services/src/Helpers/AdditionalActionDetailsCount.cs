/*
 * Row model pairing a number with a description and an additional action description.
 */
namespace EvbeVo.v2.Client.Domain.Services.Helpers {
    public class AdditionalActionDetailsCount {
        public int Number { get; set; }
        public string Description { get; set; }
        public string AdditionalActionDescription { get; set; }
    }
}
