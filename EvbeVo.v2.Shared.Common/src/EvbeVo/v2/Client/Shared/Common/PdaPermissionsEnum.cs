using System.Diagnostics.CodeAnalysis;
using System.ComponentModel.DataAnnotations;

namespace EvbeVo.v2.Client.Shared.Common
{
    /// <summary>
    /// De permission omzetten in het juiste type
    /// </summary>
    public enum PdaPermissionsEnum
    {
        /// <summary>
        /// Mag onderhanden service objecten zoeken op maintenancekey, objectnr, etc.
        /// </summary>
        OnlineObjectZoeken = 0,
        /// <summary>
        /// Mag een service order aanmaken via internet op het object
        /// </summary>
        OnlineServiceordersAanmaken = 1,
        /// <summary>
        /// Toont de velden voorraadbeheer aan.
        /// </summary>
        Voorraadbeheer = 2,
        /// <summary>
        /// Toont de prijs velden niet, zoals debiteur prijs, en alle andere prijzen.
        /// </summary>
        NietTonenVanPrijzen = 3,
        /// <summary>
        /// Dit betekent dat de velden PercKort_Sys en DatumKort_Sys niet getoond worden, dus die kan je ook niet aanpassen.
        /// </summary>
        NietTonenVanVeldKorting = 4,
        /// <summary>
        /// Betekent eigenlijk dat je geen prijzen kunt ophalen met deze pda. In plaats daarvan kun je niet op te halen prijzen het price pending-vlag aanzetten.
        /// </summary>
        GeenPrijsafsprakenKunnenOphalen = 5,
        /// <summary>
        /// Projecten is the only permission without a description. Like the others it has an
        /// explicit number, so a permission read as a number maps to the same member however the
        /// list is reordered.
        /// </summary>
        Projecten = 6,

        /// <summary>
        /// The names the article screen asks under.
        /// </summary>
        StandardPrice = NietTonenVanPrijzen,
        AgreementPrice = GeenPrijsafsprakenKunnenOphalen,
        Discount = NietTonenVanVeldKorting

    }
}
