/*
 * Part request row from the shared count model, adding a net total.
 */
using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.Domain.Services.Helpers {
    public class PartRequestCount : GenericCountModel{
        public string LrNr { get; set; }
        public string Soort { get; set; }
        public string Locatie { get; set; }
        public string Advies { get; set; }
        /// <summary>
        /// A null Price gives 0; otherwise Amount times Price reduced by Discount percent.
        /// </summary>
        public decimal Totaal { get => Price == null ? 0M : Amount * (Price.Value - Price.Value * (Discount / 100)); }
    }
}
