/*
 * Holds the licence holder's record: a Guid number, name, address, postcode, place, phone, email
 * and serial number, plus module and user-count data kept as raw byte arrays. Every property is a
 * plain field set through SetProperty from PdaEntity, with no validation or derived values in this
 * class.
 */
using EvbeVo.v2.Shared.Common.Models;
using System;

#nullable enable

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class Licentie: PdaEntity
    {
        private Guid mLicentiehouderNummer;
        /// <summary>
        /// The three byte-array fields are stored and returned as given; nothing in this class
        /// reads or interprets their contents.
        /// </summary>
        private byte[] mModules;
        private string mNaam;
        private string mAdres;
        private string mPostcode;
        private string mPlaats;
        private string mTelefoon;
        private string mEmail;
        private byte[] mAantalGebruikers;
        private byte[] mModulesPDA;
        private string mSerieNummer;

        public Guid LicentiehouderNummer { get => mLicentiehouderNummer; set => SetProperty(ref mLicentiehouderNummer, value, nameof(LicentiehouderNummer)); }
        /// <summary>
        /// Assigning an array hands over that reference, so later changes to its elements do not
        /// pass through SetProperty.
        /// </summary>
        public byte[] Modules { get => mModules; set => SetProperty(ref mModules, value, nameof(Modules)); }
        public string Naam { get => mNaam; set => SetProperty(ref mNaam, value, nameof(Naam)); }
        public string Adres { get => mAdres; set => SetProperty(ref mAdres, value, nameof(Adres)); }
        public string Postcode { get => mPostcode; set => SetProperty(ref mPostcode, value, nameof(Postcode)); }
        public string Plaats { get => mPlaats; set => SetProperty(ref mPlaats, value, nameof(Plaats)); }
        public string Telefoon { get => mTelefoon; set => SetProperty(ref mTelefoon, value, nameof(Telefoon)); }
        public string Email { get => mEmail; set => SetProperty(ref mEmail, value, nameof(Email)); }
        public byte[] AantalGebruikers { get => mAantalGebruikers; set => SetProperty(ref mAantalGebruikers, value, nameof(AantalGebruikers)); }
        public byte[] ModulesPDA { get => mModulesPDA; set => SetProperty(ref mModulesPDA, value, nameof(ModulesPDA)); }
        public string SerieNummer { get => mSerieNummer; set => SetProperty(ref mSerieNummer, value, nameof(SerieNummer)); }
    }
}
