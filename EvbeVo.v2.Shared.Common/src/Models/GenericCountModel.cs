/*
 * Plain data holder: a Guid id, an article number, a decimal amount and discount, and a nullable
 * price.
 */
using System;

namespace EvbeVo.v2.Shared.Common.Models
{
    public class GenericCountModel
    {
        public Guid Id { get; set; }
        public decimal Amount { get; set; }
        public decimal Discount { get; set; }
        public string ArticleNumber { get; set; }
        public decimal? Price { get; set; }
    }
}
