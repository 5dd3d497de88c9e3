/*
 * Display row for a material specification: quantity, object and location details, article,
 * discount, inspection status and remark, all held as strings, so nothing here parses or computes
 * them.
 */
using System;

namespace EvbeVo.v2.Client.Domain.Services.Helpers
{
    public class MaterialSpecificationtCount
    {
        public string Aantal { get; set; }
        public string ObjectNr { get; set; }
        public string Soort { get; set; }
        public string Type { get; set; }
        public string Locatie { get; set; }
        public string Keuringsstatus { get; set; }
        public string Artikel { get; set; }
        public string Korting { get; set; }
        public string KeuringOpmerking { get; set; }
        public string LrNr { get; set; }
    }
}
