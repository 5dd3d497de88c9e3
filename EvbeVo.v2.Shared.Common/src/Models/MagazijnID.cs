/*
 * Plain data structs describe a warehouse and the stock of each of its articles, using public
 * fields and no behaviour.
 */
using System;
using System.Collections.Generic;

namespace EvbeVo.v2.Shared.Common.Models
{
    

    public struct Magezijn
    {
        public Guid Id;

        /// <summary>
        /// In a default Magezijn, Artikelen is null rather than an empty sequence.
        /// </summary>
        public IEnumerable<MagezijnArtikel> Artikelen;

        public string Omschrijving;
        public string MagCode;
        public bool History;

    }
    
    #region Structen
    public struct MagezijnArtikel
    {
        
        public Guid? ArtikelNummer;
        
        public Guid ArtikelMagazijnId;
        
        public decimal? HuidigeVoorraad;
        
        public decimal? IJzerenVoorraad;

     
        public Guid? magazijnId;

        public decimal? maximumVoorraad;
    }
    #endregion
}
