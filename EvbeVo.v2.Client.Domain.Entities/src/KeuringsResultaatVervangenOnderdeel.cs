/*
 * Holds one replaced part recorded against an inspection result, with id links to article,
 * invoice, service order, mechanic and warehouse, plus quantity, sale price and discount. Every
 * settable property goes through SetProperty from PdaEntity. The two price inputs also name
 * CalculatedPrice there, because that value is derived from them. The navigation objects and the
 * display-only values carry JsonIgnore, so only the ids and scalar fields go through Newtonsoft
 * serialisation.
 */
using Newtonsoft.Json;
using System;
using System.Drawing;
using EvbeVo.v2.Shared.Common.Models;
using System.ComponentModel.DataAnnotations.Schema;

#nullable enable

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class KeuringsResultaatVervangenOnderdeel : PdaEntity
    {
        private Guid mVervangenOnderdeelId;
        private Guid mKeuringsResultaatId;
        private Guid? mArtikelId;
        private Guid? mFactuurId;
        private string? mOmschrijving;
        private decimal? mAantal;
        private int? mVervolgActieId;
        private decimal? mVerkoopprijs;
        private string? mArtikelnummer;
        private Guid? mServiceOrderId;
        private decimal? mKortingspercentage;
        private DateTime? mDatum;
        private Guid? mMonteurId;
        private Guid? mMagazijnId;
        private bool? mAddbyBomListAction;
        private decimal? mTotaalBedrag;
        /// <summary>
        /// Starts as white until something assigns a colour, and lives only in memory because the
        /// property below is excluded from mapping and JSON.
        /// </summary>
        private Color mVervolgActieColor = Color.White;
        private KeuringsResultaat? mInspectionResult;
        private StamtabelArtikelen? mArtikel;

        public Guid VervangenOnderdeelId { get => mVervangenOnderdeelId; set => SetProperty(ref mVervangenOnderdeelId, value, nameof(VervangenOnderdeelId)); }
        public Guid KeuringsResultaatId { get => mKeuringsResultaatId; set => SetProperty(ref mKeuringsResultaatId, value, nameof(KeuringsResultaatId)); }
        public Guid? ArtikelId { get => mArtikelId; set => SetProperty(ref mArtikelId, value, nameof(ArtikelId)); }
        public Guid? FactuurId { get => mFactuurId; set => SetProperty(ref mFactuurId, value, nameof(FactuurId)); }
        public string? Omschrijving { get => mOmschrijving; set => SetProperty(ref mOmschrijving, value, nameof(Omschrijving)); }
        public decimal? Aantal { get => mAantal; set => SetProperty(ref mAantal, value, nameof(Aantal)); }
        public int? VervolgActieId { get => mVervolgActieId; set => SetProperty(ref mVervolgActieId, value, nameof(VervolgActieId)); }
        /// <summary>
        /// Also names CalculatedPrice, which reads this field, so SetProperty gets both names when
        /// the sale price changes.
        /// </summary>
        public decimal? Verkoopprijs { get => mVerkoopprijs; set => SetProperty(ref mVerkoopprijs, value, nameof(CalculatedPrice), nameof(Verkoopprijs)); }
        public string? Artikelnummer { get => mArtikelnummer; set => SetProperty(ref mArtikelnummer, value, nameof(Artikelnummer)); }
        public Guid? ServiceOrderId { get => mServiceOrderId; set => SetProperty(ref mServiceOrderId, value, nameof(ServiceOrderId)); }
        /// <summary>
        /// Also names CalculatedPrice, since the discount is the other input to that derived value.
        /// </summary>
        public decimal? Kortingspercentage { get => mKortingspercentage; set => SetProperty(ref mKortingspercentage, value, nameof(CalculatedPrice), nameof(Kortingspercentage)); }
        public DateTime? Datum { get => mDatum; set => SetProperty(ref mDatum, value, nameof(Datum)); }
        public Guid? MonteurId { get => mMonteurId; set => SetProperty(ref mMonteurId, value, nameof(MonteurId)); }
        public Guid? MagazijnId { get => mMagazijnId; set => SetProperty(ref mMagazijnId, value, nameof(MagazijnId)); }
        public bool? AddbyBomListAction { get => mAddbyBomListAction; set => SetProperty(ref mAddbyBomListAction, value, nameof(AddbyBomListAction)); }
        /// <summary>
        /// Stored as given; nothing in this class computes it from Aantal or CalculatedPrice.
        /// </summary>
        public decimal? TotaalBedrag { get => mTotaalBedrag; set => SetProperty(ref mTotaalBedrag, value, nameof(TotaalBedrag)); }

        /// <summary>
        /// Navigation objects are left out of JSON, so serialised rows carry only
        /// KeuringsResultaatId and ArtikelId as links.
        /// </summary>
        [JsonIgnore]
        public virtual KeuringsResultaat? InspectionResult { get => mInspectionResult; set => SetProperty(ref mInspectionResult, value, nameof(InspectionResult)); }
        [JsonIgnore]
        public virtual StamtabelArtikelen? Artikel { get => mArtikel; set => SetProperty(ref mArtikel, value, nameof(Artikel)); }
        /// <summary>
        /// Applies the discount only when it is set and above zero, and treats a missing sale price
        /// as 0. For example, price 80 with 25 percent gives 80 × (1 − 25/100) = 60, while a null,
        /// 0 or −5 discount returns 80 unchanged. It is neither mapped nor serialised, so it is
        /// recomputed on every read.
        /// </summary>
        [NotMapped]
        [JsonIgnore]
        public decimal CalculatedPrice => Kortingspercentage.HasValue && Kortingspercentage > 0 ? (Verkoopprijs ?? 0) * (1 - (Kortingspercentage ?? 0) / 100) : Verkoopprijs ?? 0;
        [NotMapped]
        [JsonIgnore]
        public Color VervolgActieColor { get => mVervolgActieColor; set => SetProperty(ref mVervolgActieColor, value, nameof(VervolgActieColor)); }
    }
}
