/*
 * Holds one article master record as bindable state. Each property keeps a private field and calls
 * OnPropertyChanged with its own name only when the new value differs from the stored one. Plain
 * value types and strings compare with !=, and nullable values and the collection compare with
 * object Equals. No setter validates or normalises its input, and no order of assignment is
 * required. The one derived value is ThirdLanguageDescription, which falls back to Omschrijving,
 * so the Omschrijving setter also notifies it.
 */
using EvbeVo.v2.Shared.Common.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace EvbeVo.v2.Client.Domain.Entities
{
    /// <summary>
    /// Article master record. ThirdLanguageDescription depends on Omschrijving, so changes to the
    /// main description must also notify the third-language property.
    /// </summary>
    public class StamtabelArtikelen : PdaEntity
    {
        #region Fields

        /// <summary>
        /// Starts as Guid.Empty on a new instance, so assigning Guid.Empty before any other value
        /// raises no notification.
        /// </summary>
        private Guid artikelId;
        /// <summary>
        /// Null means no value. Equals treats null and null as equal, so assigning null to an unset
        /// field is silent, while clearing a set value to null notifies.
        /// </summary>
        private Guid? leverancierRelatieId;
        private long? btwId;
        private string nummer;
        private string zoekcode;
        private string omschrijving;
        private decimal? inkoop;
        private decimal? verkoop;
        private string artikelgroep;
        /// <summary>
        /// Defaults to false, and assigning false to a fresh instance therefore raises nothing.
        /// </summary>
        private bool tonen;
        private string artikelnummerFabrikant;
        private string offerteOmschrijving;
        private bool? historie;
        private long? normTijd;
        private bool? voorraadArtikel;
        private string kostendrager;
        private string kostenplaats;
        private bool? geenBestelAdvies;
        private short? statcode;
        private short? productline;
        private bool tempArticle;
        private string tempNumber;
        /// <summary>
        /// The raw third-language text. The getter for ThirdLanguageDescription returns this field
        /// only when it holds non-whitespace text, so callers never see a blank value here unless
        /// Omschrijving is blank too.
        /// </summary>
        private string mThirdLanguageDescription;
        private bool isContractArticle;
        private bool isEndProduct;

        #endregion

        #region Navigation properties

        /// <summary>
        /// Stays null until assigned, because the constructor creates no collection, so readers
        /// must handle a null PartsRequests.
        /// </summary>
        private ICollection<PartsRequest> partsRequests;

        #endregion

        #region Properties

        public Guid ArtikelId
        {
            get => artikelId;
            set
            {
                // Guid != compares the 128-bit value, so a different Guid instance with the same
                // value counts as no change.
                if (artikelId != value)
                {
                    artikelId = value;
                    OnPropertyChanged(nameof(ArtikelId));
                }
            }
        }

        public Guid? LeverancierRelatieId
        {
            get => leverancierRelatieId;
            set
            {
                if (!Equals(leverancierRelatieId, value))
                {
                    leverancierRelatieId = value;
                    OnPropertyChanged(nameof(LeverancierRelatieId));
                }
            }
        }

        public long? BtwId
        {
            get => btwId;
            set
            {
                // Equals(null, 0L) is false, so moving BtwId from null to 0 counts as a change and
                // notifies.
                if (!Equals(btwId, value))
                {
                    btwId = value;
                    OnPropertyChanged(nameof(BtwId));
                }
            }
        }

        public string Nummer
        {
            get => nummer;
            set
            {
                // String != compares by value, so assigning an equal string from another source
                // raises no notification.
                if (nummer != value)
                {
                    nummer = value;
                    OnPropertyChanged(nameof(Nummer));
                }
            }
        }

        public string Zoekcode
        {
            get => zoekcode;
            set
            {
                if (zoekcode != value)
                {
                    zoekcode = value;
                    OnPropertyChanged(nameof(Zoekcode));
                }
            }
        }

        public string Omschrijving
        {
            get => omschrijving;
            set
            {
                if (omschrijving != value)
                {
                    omschrijving = value;
                    // ThirdLanguageDescription reads Omschrijving while its own field is empty, so
                    // bindings to it must refresh whenever the main description changes. Removing
                    // this line leaves a fallback display out of date.
                    OnPropertyChanged(nameof(ThirdLanguageDescription));
                    // Raised after the ThirdLanguageDescription notification, so a handler
                    // reacting to ThirdLanguageDescription already sees the new Omschrijving
                    // through the fallback.
                    OnPropertyChanged(nameof(Omschrijving));
                }
            }
        }

        public decimal? Inkoop
        {
            get => inkoop;
            set
            {
                // Equals on decimal? compares numeric values, so 1.0m and 1.00m count as equal and
                // raise no notification.
                if (!Equals(inkoop, value))
                {
                    inkoop = value;
                    OnPropertyChanged(nameof(Inkoop));
                }
            }
        }

        public decimal? Verkoop
        {
            get => verkoop;
            set
            {
                // Null and 0 are distinct here: setting 0 on an unset price notifies, and setting
                // 0 again does not.
                if (!Equals(verkoop, value))
                {
                    verkoop = value;
                    OnPropertyChanged(nameof(Verkoop));
                }
            }
        }

        /// <summary>
        /// Stores the group text as given. No lookup against a group record or check for blank
        /// input happens in this setter.
        /// </summary>
        public string Artikelgroep
        {
            get => artikelgroep;
            set
            {
                if (artikelgroep != value)
                {
                    artikelgroep = value;
                    OnPropertyChanged(nameof(Artikelgroep));
                }
            }
        }

        public bool Tonen
        {
            get => tonen;
            set
            {
                if (tonen != value)
                {
                    tonen = value;
                    OnPropertyChanged(nameof(Tonen));
                }
            }
        }

        public string ArtikelnummerFabrikant
        {
            get => artikelnummerFabrikant;
            set
            {
                if (artikelnummerFabrikant != value)
                {
                    artikelnummerFabrikant = value;
                    OnPropertyChanged(nameof(ArtikelnummerFabrikant));
                }
            }
        }

        public string OfferteOmschrijving
        {
            get => offerteOmschrijving;
            set
            {
                if (offerteOmschrijving != value)
                {
                    offerteOmschrijving = value;
                    OnPropertyChanged(nameof(OfferteOmschrijving));
                }
            }
        }

        public bool? Historie
        {
            get => historie;
            set
            {
                if (!Equals(historie, value))
                {
                    historie = value;
                    OnPropertyChanged(nameof(Historie));
                }
            }
        }

        /// <summary>
        /// The nullable long compares by value through Equals, so reassigning the same number is
        /// silent and null stays distinct from 0.
        /// </summary>
        public long? NormTijd
        {
            get => normTijd;
            set
            {
                if (!Equals(normTijd, value))
                {
                    normTijd = value;
                    OnPropertyChanged(nameof(NormTijd));
                }
            }
        }

        public bool? VoorraadArtikel
        {
            get => voorraadArtikel;
            set
            {
                if (!Equals(voorraadArtikel, value))
                {
                    voorraadArtikel = value;
                    OnPropertyChanged(nameof(VoorraadArtikel));
                }
            }
        }

        public string Kostendrager
        {
            get => kostendrager;
            set
            {
                if (kostendrager != value)
                {
                    kostendrager = value;
                    OnPropertyChanged(nameof(Kostendrager));
                }
            }
        }

        public string Kostenplaats
        {
            get => kostenplaats;
            set
            {
                if (kostenplaats != value)
                {
                    kostenplaats = value;
                    OnPropertyChanged(nameof(Kostenplaats));
                }
            }
        }

        public bool? GeenBestelAdvies
        {
            get => geenBestelAdvies;
            set
            {
                if (!Equals(geenBestelAdvies, value))
                {
                    geenBestelAdvies = value;
                    OnPropertyChanged(nameof(GeenBestelAdvies));
                }
            }
        }

        public short? Statcode
        {
            get => statcode;
            set
            {
                if (!Equals(statcode, value))
                {
                    statcode = value;
                    OnPropertyChanged(nameof(Statcode));
                }
            }
        }

        public short? Productline
        {
            get => productline;
            set
            {
                if (!Equals(productline, value))
                {
                    productline = value;
                    OnPropertyChanged(nameof(Productline));
                }
            }
        }

        /// <summary>
        /// TempArticle and TempNumber are set independently. Neither setter reads or changes the
        /// other, so any rule linking them must be kept by the caller.
        /// </summary>
        public bool TempArticle
        {
            get => tempArticle;
            set
            {
                if (tempArticle != value)
                {
                    tempArticle = value;
                    OnPropertyChanged(nameof(TempArticle));
                }
            }
        }

        public string TempNumber
        {
            get => tempNumber;
            set
            {
                if (tempNumber != value)
                {
                    tempNumber = value;
                    OnPropertyChanged(nameof(TempNumber));
                }
            }
        }

        /// <summary>
        /// Returns the stored third-language text, or Omschrijving when that text is null, empty or
        /// whitespace. For example, with Omschrijving "Bolt" and an empty field, the getter returns
        /// "Bolt".
        /// </summary>
        public string ThirdLanguageDescription
        {
            get
            {
                // Whitespace-only text counts as blank. For example, a field holding "  " with
                // Omschrijving "Bolt" yields "Bolt", and if Omschrijving is also null the getter
                // returns null.
                if (string.IsNullOrWhiteSpace(mThirdLanguageDescription))
                {
                    return Omschrijving;
                }

                // Reached only for text with at least one non-whitespace character. That text is
                // returned unchanged, including any leading or trailing spaces.
                return mThirdLanguageDescription;
            }
            set
            {
                // This compares against the effective value, fallback included, not against the
                // raw field. Assigning the current main description while the field is empty is
                // therefore treated as no change.
                if (ThirdLanguageDescription != value)
                {
                    // A blank value is stored as given, so the getter keeps falling back to
                    // Omschrijving and the third-language text follows later changes to it.
                    mThirdLanguageDescription = value;

                    // Only this property is notified. For example, with Omschrijving "Bolt" and an
                    // empty field, setting "Bout" stores it and notifies. A later change of
                    // Omschrijving to "Nut" then leaves ThirdLanguageDescription at "Bout", even
                    // though the Omschrijving setter still sends a ThirdLanguageDescription
                    // notification.
                    OnPropertyChanged(nameof(ThirdLanguageDescription));
                }
            }
        }

        public bool IsContractArticle
        {
            get => isContractArticle;
            set
            {
                if (isContractArticle != value)
                {
                    isContractArticle = value;
                    OnPropertyChanged(nameof(IsContractArticle));
                }
            }
        }

        public bool IsEndProduct
        {
            get => isEndProduct;
            set
            {
                if (isEndProduct != value)
                {
                    isEndProduct = value;
                    OnPropertyChanged(nameof(IsEndProduct));
                }
            }
        }

        /// <summary>
        /// Excluded from JSON so serialising an article does not serialise its parts requests.
        /// </summary>
        [JsonIgnore]
        public virtual ICollection<PartsRequest> PartsRequests
        {
            get => partsRequests;
            set
            {
                // For collection types that do not override Equals, such as List<T>, this compares
                // references. Assigning a new collection with the same items therefore notifies,
                // while adding items to the assigned collection in place raises nothing here.
                if (!Equals(partsRequests, value))
                {
                    partsRequests = value;
                    OnPropertyChanged(nameof(PartsRequests));
                }
            }
        }

        /// <summary>
        /// Leaves every field at its default: Guid.Empty for the id, null for strings, nullables
        /// and the collection, and false for the booleans. No notifications are raised during
        /// construction.
        /// </summary>
        public StamtabelArtikelen()
        {
        }

        #endregion
    }
}
