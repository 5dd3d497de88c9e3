/*
 * A record of one requested part in an inspection's history, kept as display strings plus an
 * optional article id. Deconstruct and the two implicit tuple conversions let callers move between
 * the object and a five-field tuple in the same field order.
 */
using System;

namespace EvbeVo.v2.Client.BusinessLogic.Datamodels
{
    public class PartRequestHistoryObject
    {
        public string KeuringsResultaatDatum { get; set; }
        public string ArtikelNummer { get; set; }
        public string ArtikelOmschrijving { get; set; }
        /// <summary>
        /// Kept as text, like the date, so values arrive already formatted for display.
        /// </summary>
        public string Aantal { get; set; }
        public Guid? ArtikelId { get; set; }

        public PartRequestHistoryObject(string keuringsResultaatDatum, string artikelNummer, string artikelOmschrijving, string aantal, Guid? artikelId)
        {
            KeuringsResultaatDatum = keuringsResultaatDatum;
            ArtikelNummer = artikelNummer;
            ArtikelOmschrijving = artikelOmschrijving;
            Aantal = aantal;
            ArtikelId = artikelId;
        }

        /// <summary>
        /// Enables positional unpacking, e.g. var (datum, nummer, omschrijving, aantal, id) = item.
        /// </summary>
        public void Deconstruct(out string keuringsResultaatDatum, out string artikelNummer, out string artikelOmschrijving, out string aantal, out Guid? artikelId)
        {
            keuringsResultaatDatum = this.KeuringsResultaatDatum;
            artikelNummer = this.ArtikelNummer;
            artikelOmschrijving = this.ArtikelOmschrijving;
            aantal = this.Aantal;
            artikelId = this.ArtikelId;
        }

        /// <summary>
        /// Converting a null object throws NullReferenceException, because every field is read from
        /// value.
        /// </summary>
        public static implicit operator (string KeuringsResultaatDatum, string ArtikelNummer, string ArtikelOmschrijving, string Aantal, Guid? ArtikelId)(PartRequestHistoryObject value)
        {
            return (value.KeuringsResultaatDatum, value.ArtikelNummer, value.ArtikelOmschrijving, value.Aantal, value.ArtikelId);
        }

        /// <summary>
        /// Each conversion from a tuple builds a new object.
        /// </summary>
        public static implicit operator PartRequestHistoryObject((string keuringsResultaatDatum, string artikelNummer, string artikelOmschrijving, string aantal, Guid? artikelId) value)
        {
            return new PartRequestHistoryObject(value.keuringsResultaatDatum, value.artikelNummer, value.artikelOmschrijving, value.aantal, value.artikelId);
        }
    }
}
