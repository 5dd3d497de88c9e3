/*
 * Holds one employee as a change-notifying entity built on PdaEntity. Each property keeps its
 * value in a private backing field. Its setter first compares the incoming value with that field.
 * It returns early when they are equal, and otherwise stores the value and calls OnPropertyChanged
 * with the matching MedewerkerProperties key. Strings are compared ordinally, non-nullable structs
 * with ==, and nullable values and the password array with object.Equals. So a notification is
 * raised only for a value the chosen comparison sees as different. No property reads or updates
 * another, so the name fields are each set independently.
 */
namespace EvbeVo.v2.Client.Domain.Entities
{
    using System;
    using EvbeVo.v2.Shared.Common.Models;
    using Newtonsoft.Json;
    /// <summary>
    /// Employee.
    /// </summary>
    public partial class Medewerker : PdaEntity
    {
        #region Backing fields

        /// <summary>
        /// Defaults to Guid.Empty until the MedewerkerId setter assigns a different value.
        /// Assigning Guid.Empty to a fresh instance returns early and raises no notification.
        /// </summary>
        private Guid medewerkerId;
        private string naam;
        /// <summary>
        /// Defaults to false, so a newly created employee reads as inactive until Actief is set to
        /// true.
        /// </summary>
        private bool actief;
        private string zoekcode;
        private string volledigeNaam;
        private string inlognaam;
        /// <summary>
        /// Holds the array reference the caller passed in, not a copy of its bytes.
        /// </summary>
        private byte[] wachtwoord;
        private string handtekening;
        private string nummer;
        private string emailAdres;
        private string tussenvoegsels;
        private string achternaam;
        private string extCode;
        private string extNummer;
        private Guid? afdelingId;
        /// <summary>
        /// Nullable, so it has three states: null, true and false. Moving from null to false counts
        /// as a change.
        /// </summary>
        private bool? agendaPubliseren;
        private bool? isInstructeur;
        private Guid? relatieId;
        private DateTime? vervaldatum;
        private Guid? portalGebruikersId;
        private Guid? meetInstrumentRelatieId;
        private Guid? standaardMagazijnid;
        private string nawDriveReg;
        /// <summary>
        /// Non-nullable, unlike the other flags here, so it reads false until set.
        /// </summary>
        private bool useThirdLanguage;

        #endregion

        /// <summary>
        /// The employee id.
        /// </summary>
        public Guid MedewerkerId
        {
            get { return this.medewerkerId; }
            set
            {
                // Guid == compares the 128-bit value, so assigning an equal Guid from another
                // source is treated as no change.
                if (this.medewerkerId == value)
                {
                    return;
                }

                // The field is stored before OnPropertyChanged runs, so a handler that reads
                // MedewerkerId back already sees the new value.
                this.medewerkerId = value;
                this.OnPropertyChanged(MedewerkerProperties.MedewerkerId);
            }
        }

        /// <summary>
        /// Name of the employee.
        /// </summary>
        public string Naam
        {
            get { return this.naam; }
            set
            {
                // The ordinal comparison is case- and culture-sensitive. For example, "Jan" to
                // "jan" raises a notification. Null to null returns early, while null to "" counts
                // as a change.
                if (string.Equals(this.naam, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.naam = value;
                this.OnPropertyChanged(MedewerkerProperties.Naam);
            }
        }

        /// <summary>
        /// Flag if the employee is active.
        /// </summary>
        public bool Actief
        {
            get { return this.actief; }
            set
            {
                // Setting Actief to the value it already holds is a no-op, so toggling listeners
                // fire only on a real flip.
                if (this.actief == value)
                {
                    return;
                }

                this.actief = value;
                this.OnPropertyChanged(MedewerkerProperties.Actief);
            }
        }

        /// <summary>
        /// A 3-letter search code for the employee.
        /// </summary>
        public string Zoekcode
        {
            get { return this.zoekcode; }
            set
            {
                if (string.Equals(this.zoekcode, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.zoekcode = value;
                this.OnPropertyChanged(MedewerkerProperties.Zoekcode);
            }
        }

        /// <summary>
        /// The complete name of the employee (either Naam or Inlognaam).
        /// </summary>
        public string VolledigeNaam
        {
            get { return this.volledigeNaam; }
            set
            {
                // The value is stored as given. Nothing here derives it from Naam or Inlognaam, so
                // it is not kept in step with them when they change.
                if (string.Equals(this.volledigeNaam, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.volledigeNaam = value;
                this.OnPropertyChanged(MedewerkerProperties.VolledigeNaam);
            }
        }

        /// <summary>
        /// Login name of the employee.
        /// </summary>
        public string Inlognaam
        {
            get { return this.inlognaam; }
            set
            {
                // A login name that differs only in letter case still counts as a change and
                // raises a notification.
                if (string.Equals(this.inlognaam, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.inlognaam = value;
                this.OnPropertyChanged(MedewerkerProperties.Inlognaam);
            }
        }

        /// <summary>
        /// Password for the employee.
        /// </summary>
        public byte[] Wachtwoord
        {
            get { return this.wachtwoord; }
            set
            {
                // object.Equals on two arrays compares references, not contents. A new array with
                // identical bytes is stored and raises a notification. Changing bytes inside the
                // array already held and assigning it again returns early, with no notification.
                if (Equals(this.wachtwoord, value))
                {
                    return;
                }

                this.wachtwoord = value;
                this.OnPropertyChanged(MedewerkerProperties.Wachtwoord);
            }
        }

        /// <summary>
        /// Inspector’s signature.
        /// </summary>
        public string Handtekening
        {
            get { return this.handtekening; }
            set
            {
                // Any string, including null or empty, is accepted. Nothing here checks its
                // format.
                if (string.Equals(this.handtekening, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.handtekening = value;
                this.OnPropertyChanged(MedewerkerProperties.Handtekening);
            }
        }

        /// <summary>
        /// Client assigned employee number. 
        /// </summary>
        public string Nummer
        {
            get { return this.nummer; }
            set
            {
                // The employee number is a string, so "007" and "7" differ and each raises a
                // notification.
                if (string.Equals(this.nummer, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.nummer = value;
                this.OnPropertyChanged(MedewerkerProperties.Nummer);
            }
        }

        public string EmailAdres
        {
            get { return this.emailAdres; }
            set
            {
                // No address format is checked, and ordinal comparison means a case-only change
                // such as "A@x" to "a@x" is stored and notified.
                if (string.Equals(this.emailAdres, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.emailAdres = value;
                this.OnPropertyChanged(MedewerkerProperties.EmailAdres);
            }
        }

        public string Tussenvoegsels
        {
            get { return this.tussenvoegsels; }
            set
            {
                // Stored apart from Achternaam and Naam. Nothing here joins the name parts
                // together.
                if (string.Equals(this.tussenvoegsels, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.tussenvoegsels = value;
                this.OnPropertyChanged(MedewerkerProperties.Tussenvoegsels);
            }
        }

        public string Achternaam
        {
            get { return this.achternaam; }
            set
            {
                if (string.Equals(this.achternaam, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.achternaam = value;
                this.OnPropertyChanged(MedewerkerProperties.Achternaam);
            }
        }

        /// <summary>
        /// Used when this information is exported
        /// </summary>
        public string ExtCode
        {
            get { return this.extCode; }
            set
            {
                // Compared ordinally like the other strings, so trailing spaces count as a
                // difference.
                if (string.Equals(this.extCode, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.extCode = value;
                this.OnPropertyChanged(MedewerkerProperties.ExtCode);
            }
        }

        /// <summary>
        /// Used when exporting to external system. Specific to integration.
        /// </summary>
        public string ExtNummer
        {
            get { return this.extNummer; }
            set
            {
                if (string.Equals(this.extNummer, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.extNummer = value;
                this.OnPropertyChanged(MedewerkerProperties.ExtNummer);
            }
        }

        public Guid? AfdelingId
        {
            get { return this.afdelingId; }
            set
            {
                // object.Equals boxes both nullable Guids. Two nulls are equal, a null and a value
                // differ, and two values compare by Guid value.
                if (Equals(this.afdelingId, value))
                {
                    return;
                }

                this.afdelingId = value;
                this.OnPropertyChanged(MedewerkerProperties.AfdelingId);
            }
        }

        public bool? AgendaPubliseren
        {
            get { return this.agendaPubliseren; }
            set
            {
                // Moving from null to false raises a notification, while assigning null when
                // already null does not.
                if (Equals(this.agendaPubliseren, value))
                {
                    return;
                }

                this.agendaPubliseren = value;
                this.OnPropertyChanged(MedewerkerProperties.AgendaPubliseren);
            }
        }

        public bool? IsInstructeur
        {
            get { return this.isInstructeur; }
            set
            {
                // Follows the same three-state rule as AgendaPubliseren: null, true and false are
                // each distinct.
                if (Equals(this.isInstructeur, value))
                {
                    return;
                }

                this.isInstructeur = value;
                this.OnPropertyChanged(MedewerkerProperties.IsInstructeur);
            }
        }

        public Guid? RelatieId
        {
            get { return this.relatieId; }
            set
            {
                if (Equals(this.relatieId, value))
                {
                    return;
                }

                this.relatieId = value;
                this.OnPropertyChanged(MedewerkerProperties.RelatieId);
            }
        }

        /// <summary>
        /// For examination employees it describes the date when the examination will expire.
        /// </summary>
        public DateTime? Vervaldatum
        {
            get { return this.vervaldatum; }
            set
            {
                // DateTime equality compares ticks only and ignores Kind. A value at the same tick
                // but with a different Kind (Local versus Utc) returns early, and the stored Kind
                // stays the old one.
                if (Equals(this.vervaldatum, value))
                {
                    return;
                }

                this.vervaldatum = value;
                this.OnPropertyChanged(MedewerkerProperties.Vervaldatum);
            }
        }

        public Guid? PortalGebruikersId
        {
            get { return this.portalGebruikersId; }
            set
            {
                // Clearing this to null from a set value raises a notification, so listeners can
                // tell when the portal link is removed.
                if (Equals(this.portalGebruikersId, value))
                {
                    return;
                }

                this.portalGebruikersId = value;
                this.OnPropertyChanged(MedewerkerProperties.PortalGebruikersId);
            }
        }

        public Guid? MeetInstrumentRelatieId
        {
            get { return this.meetInstrumentRelatieId; }
            set
            {
                if (Equals(this.meetInstrumentRelatieId, value))
                {
                    return;
                }

                this.meetInstrumentRelatieId = value;
                this.OnPropertyChanged(MedewerkerProperties.MeetInstrumentRelatieId);
            }
        }

        public Guid? StandaardMagazijnid
        {
            get { return this.standaardMagazijnid; }
            set
            {
                // Nullable like the other Guid links, compared by value through object.Equals.
                if (Equals(this.standaardMagazijnid, value))
                {
                    return;
                }

                this.standaardMagazijnid = value;
                this.OnPropertyChanged(MedewerkerProperties.StandaardMagazijnid);
            }
        }

        public string NawDriveReg
        {
            get { return this.nawDriveReg; }
            set
            {
                // Compared ordinally, so only an exact character-for-character match skips the
                // notification.
                if (string.Equals(this.nawDriveReg, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.nawDriveReg = value;
                this.OnPropertyChanged(MedewerkerProperties.NawDriveReg);
            }
        }

        public bool UseThirdLanguage
        {
            get { return this.useThirdLanguage; }
            set
            {
                // A plain bool compare, so the notification fires only when the flag actually
                // flips.
                if (this.useThirdLanguage == value)
                {
                    return;
                }

                this.useThirdLanguage = value;
                this.OnPropertyChanged(MedewerkerProperties.UseThirdLanguage);
            }
        }
    }
}
