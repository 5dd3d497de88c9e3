/*
 * Holds a parts request as a change-notifying entity derived from CustomIdPdaEntity. Its Id has no
 * field of its own. It is read from and written to the inherited string EFId, which the getter
 * parses and the setter fills as an upper-case Guid string. The other properties use private
 * backing fields with the usual guard: on an equal value they return, otherwise they store it and
 * raise OnPropertyChanged with the PartsRequestProperties key. The inspection object, article and
 * service order are object references kept out of JSON serialization, while their Guid keys (KoId,
 * ArtikelId, SoId) are separate properties. Setting a reference does not update its key, and
 * setting a key does not update its reference.
 */
namespace EvbeVo.v2.Client.Domain.Entities
{
    using System;
    using EvbeVo.v2.Shared.Common.Models;
    using Newtonsoft.Json;

    public partial class PartsRequest : CustomIdPdaEntity
    {
        #region Backing fields

        /// <summary>
        /// Non-nullable, so it reads Guid.Empty until set, unlike the nullable links below.
        /// </summary>
        private Guid soId;
        private Guid? relatieId;
        private Guid? koId;
        private Guid? krId;
        private Guid? monteurId;
        /// <summary>
        /// Non-nullable DateTime, so it reads DateTime.MinValue until set.
        /// </summary>
        private DateTime datum;
        private bool verwerkt;
        /// <summary>
        /// A 16-bit short, holding -32768 to 32767.
        /// </summary>
        private short statusId;
        private short typeId;
        private string opmerking;
        private Guid? artikelId;
        private string artNummer;
        private decimal? artAantal;
        private decimal? korting;
        private Guid? offerteId;
        /// <summary>
        /// These three fields hold related entity objects and are exposed only through the
        /// JsonIgnore properties below.
        /// </summary>
        private KeuringsObject inspectionObject;
        private StamtabelArtikelen _article;
        private ServiceOrder _serviceOrder;

        #endregion

        /// <summary>
        /// Parts Request Id. Also a foreign key.
        /// </summary>
        public Guid Id
        {
            get
            {
                // Reads the string key inherited from the base entity. No Guid is cached here, so
                // each read parses the string again.
                var s = this.EFId;
                // A null EFId falls back to the Guid.Empty string, so an unset key reads as
                // Guid.Empty. A non-null string that is not a valid Guid makes the Guid
                // constructor throw FormatException.
                return new Guid(s ?? Guid.Empty.ToString());
            }
            set
            {
                // Compares against the parsed getter rather than the raw string. Because Guid
                // parsing ignores case, a lower-case EFId equal to value returns early and stays
                // lower-case.
                if (Id == value)
                {
                    return;
                }

                // Guid.ToString() gives the 36-character hyphenated form, and ToUpper makes the
                // hex digits upper-case. For example, "a1b2…" is stored as "A1B2…", so stored keys
                // share one letter case.
                this.EFId = value.ToString().ToUpper();
                this.OnPropertyChanged(PartsRequestProperties.Id);
            }
        }

        /// <summary>
        /// Service order/ Inspection/ Examination id.
        /// </summary>
        public Guid SoId
        {
            get { return this.soId; }
            set
            {
                // Guid == compares by value. Because the field is non-nullable, there is no null
                // state to clear to.
                if (this.soId == value)
                {
                    return;
                }

                this.soId = value;
                this.OnPropertyChanged(PartsRequestProperties.SoId);
            }
        }

        /// <summary>
        /// Foreign key to account (so)relation.
        /// </summary>
        public Guid? RelatieId
        {
            get { return this.relatieId; }
            set
            {
                // Nullable keys go through object.Equals, so null-to-null is no change and
                // null-to-value is one.
                if (Equals(this.relatieId, value))
                {
                    return;
                }

                this.relatieId = value;
                this.OnPropertyChanged(PartsRequestProperties.RelatieId);
            }
        }

        /// <summary>
        /// Inspection object foreign key.
        /// </summary>
        public Guid? KoId
        {
            get { return this.koId; }
            set
            {
                // Only the key is stored here. The InspectionObject reference is not touched.
                if (Equals(this.koId, value))
                {
                    return;
                }

                this.koId = value;
                this.OnPropertyChanged(PartsRequestProperties.KoId);
            }
        }

        /// <summary>
        /// Inspection/ Examination result foreign key.
        /// </summary>
        public Guid? KrId
        {
            get { return this.krId; }
            set
            {
                if (Equals(this.krId, value))
                {
                    return;
                }

                this.krId = value;
                this.OnPropertyChanged(PartsRequestProperties.KrId);
            }
        }

        /// <summary>
        /// The inspector. Foreign key field.
        /// </summary>
        public Guid? MonteurId
        {
            get { return this.monteurId; }
            set
            {
                if (Equals(this.monteurId, value))
                {
                    return;
                }

                this.monteurId = value;
                this.OnPropertyChanged(PartsRequestProperties.MonteurId);
            }
        }

        /// <summary>
        /// Entry date/time.
        /// </summary>
        public DateTime Datum
        {
            get { return this.datum; }
            set
            {
                // Equals boxes both DateTimes and compares ticks only, ignoring Kind. A Utc value
                // with the same ticks as the current Local value is not stored.
                if (Equals(this.datum, value))
                {
                    return;
                }

                this.datum = value;
                this.OnPropertyChanged(PartsRequestProperties.Datum);
            }
        }

        /// <summary>
        /// Flags if the parts request has been processed to a service order.
        /// </summary>
        public bool Verwerkt
        {
            get { return this.verwerkt; }
            set
            {
                // Plain bool compare, so the notification fires only when the processed flag
                // actually flips.
                if (this.verwerkt == value)
                {
                    return;
                }

                this.verwerkt = value;
                this.OnPropertyChanged(PartsRequestProperties.Verwerkt);
            }
        }

        /// <summary>
        /// Status ID.
        /// 0 = New. 
        /// 1 Assigned.
        /// </summary>
        public short StatusId
        {
            get { return this.statusId; }
            set
            {
                // Any short value is stored. Nothing here limits it to the codes listed in the
                // summary.
                if (this.statusId == value)
                {
                    return;
                }

                this.statusId = value;
                this.OnPropertyChanged(PartsRequestProperties.StatusId);
            }
        }

        /// <summary>
        /// Type ID.
        /// 0 = Open request for resolution or;
        /// 1 =  A new articlenumber was requested.
        /// </summary>
        public short TypeId
        {
            get { return this.typeId; }
            set
            {
                // Like StatusId, any short value is accepted, with no check against the listed
                // codes.
                if (this.typeId == value)
                {
                    return;
                }

                this.typeId = value;
                this.OnPropertyChanged(PartsRequestProperties.TypeId);
            }
        }

        /// <summary>
        /// Free comment.
        /// </summary>
        public string Opmerking
        {
            get { return this.opmerking; }
            set
            {
                // Ordinal comparison, so whitespace or case edits in the comment each raise a
                // notification.
                if (string.Equals(this.opmerking, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.opmerking = value;
                this.OnPropertyChanged(PartsRequestProperties.Opmerking);
            }
        }

        /// <summary>
        /// Foreign key to article.
        /// </summary>
        public Guid? ArtikelId
        {
            get { return this.artikelId; }
            set
            {
                // Setting the article key does not load or clear the Article reference. The two
                // are kept separately.
                if (Equals(this.artikelId, value))
                {
                    return;
                }

                this.artikelId = value;
                this.OnPropertyChanged(PartsRequestProperties.ArtikelId);
            }
        }

        public string ArtNummer
        {
            get { return this.artNummer; }
            set
            {
                // Stored as free text beside ArtikelId. Nothing here checks one against the other.
                if (string.Equals(this.artNummer, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.artNummer = value;
                this.OnPropertyChanged(PartsRequestProperties.ArtNummer);
            }
        }

        public decimal? ArtAantal
        {
            get { return this.artAantal; }
            set
            {
                // Decimal equality ignores scale, so changing 1.0 to 1.00 returns early and the
                // stored value keeps scale 1. Null to 0 counts as a change.
                if (Equals(this.artAantal, value))
                {
                    return;
                }

                this.artAantal = value;
                this.OnPropertyChanged(PartsRequestProperties.ArtAantal);
            }
        }

        public decimal? Korting
        {
            get { return this.korting; }
            set
            {
                // Same decimal rule as ArtAantal: 10 and 10.00 are equal, so no notification is
                // raised and the old scale stays.
                if (Equals(this.korting, value))
                {
                    return;
                }

                this.korting = value;
                this.OnPropertyChanged(PartsRequestProperties.Korting);
            }
        }

        public Guid? OfferteId
        {
            get { return this.offerteId; }
            set
            {
                // Nullable key compared through object.Equals, so clearing it to null raises a
                // notification.
                if (Equals(this.offerteId, value))
                {
                    return;
                }

                this.offerteId = value;
                this.OnPropertyChanged(PartsRequestProperties.OfferteId);
            }
        }

        /// <summary>
        /// JsonIgnore keeps this related object out of Newtonsoft.Json serialization, so only KoId
        /// travels in JSON.
        /// </summary>
        [JsonIgnore]
        public virtual KeuringsObject InspectionObject
        {
            get { return this.inspectionObject; }
            set
            {
                // object.Equals defers to KeuringsObject's own Equals, so what counts as "the
                // same" inspection object depends on that type.
                if (Equals(this.inspectionObject, value))
                {
                    return;
                }

                this.inspectionObject = value;
                this.OnPropertyChanged(PartsRequestProperties.InspectionObject);
            }
        }

        [JsonIgnore]
        public virtual StamtabelArtikelen Article
        {
            get { return this._article; }
            set
            {
                // Equality is decided by StamtabelArtikelen's Equals. Assigning an object that
                // compares equal keeps the old reference.
                if (Equals(this._article, value))
                {
                    return;
                }

                this._article = value;
                this.OnPropertyChanged(PartsRequestProperties.Article);
            }
        }

        /// <summary>
        /// Excluded from JSON like the other references, so only SoId carries the service order
        /// link when serialized.
        /// </summary>
        [JsonIgnore]
        public virtual ServiceOrder ServiceOrder
        {
            get { return this._serviceOrder; }
            set
            {
                // Changing this reference leaves SoId as it was. The key and the object must be
                // set separately to stay consistent.
                if (Equals(this._serviceOrder, value))
                {
                    return;
                }

                this._serviceOrder = value;
                this.OnPropertyChanged(PartsRequestProperties.ServiceOrder);
            }
        }
    }
}
