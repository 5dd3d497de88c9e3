/*
 * Mutable struct of two Guid ids, a date, a decimal and a text. As a value type, it is copied on
 * assignment.
 */
using System;

namespace EvbeVo.v2.Shared.Common.Models
{
    public struct VoorraadMutatie
    {
        public Guid ArtikelId { get; set; }
        public Guid monteurId { get; set; }
        public DateTime mutatieDatum { get; set; }
        public decimal huidigeVoorraad { get; set; }
        public string mutatie { get; set; }
    }
}
