/*
 * Material row from the shared count model, adding a net line total.
 */
using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.Domain.Services.Helpers {
    public class MaterialCount : GenericCountModel {
        public string Id { get; set; }
        public string Omschrijving { get; set; }
        public decimal? MandateAmount { get; set; }
        public double PriceTotal {
            get{
                // Price less Discount percent, times Amount; e.g. Price 50, Discount 10, Amount 3
                // gives 45 times 3 = 135, and a null product becomes 0.
                decimal? discountedPrice = this.Price - this.Price * (this.Discount / new decimal(100));
                decimal total = (Amount * discountedPrice) ?? 0M;
                return (double)total;
            }
        }
    }
}
