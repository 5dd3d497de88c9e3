/*
 * Defines four change-notifying entity classes, Afspraak, AfspraakActiviteit, AfspraakDatum and
 * AfspraakStatus, all deriving from PdaEntity and linked by Guid keys plus navigation references.
 * Every property setter compares the incoming value with the current one and calls
 * RaisePropertyChanged with the property's name only when they differ, so assigning an equal value
 * again produces no notification. Navigation properties carry JsonIgnore, so Newtonsoft.Json
 * serialization writes only the scalar and key properties. A key and its matching navigation
 * reference are stored in separate fields, and no setter here updates the other. The one derived
 * value is AfspraakActiviteit.ThirdLanguageDescription, which falls back to Omschrijving.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using EvbeVo.v2.Shared.Common.Models;
using Newtonsoft.Json;

namespace EvbeVo.v2.Client.Domain.Entities
{
    /// <summary>
    /// Pairs the nullable keys RelatieId, ActiviteitId, StatusId and ServiceOrderId with the
    /// navigation properties Relatie, Activity, State and ServiceOrder. MedewerkerId, VoertuigId
    /// and AfdelingId have no navigation property in this class, and AppointmentDates holds the
    /// AfspraakDatum rows.
    /// </summary>
    public class Afspraak : PdaEntity
    {
        
        
        /// <summary>
        /// Backing field for AfspraakId; its name does not match the property's, so trace uses
        /// through the property.
        /// </summary>
        private System.Guid entityIdField;
        
        private System.Nullable<System.Guid> relatieIdField;
        
        private System.Nullable<System.Guid> activiteitIdField;
        
        private System.Nullable<System.Guid> medewerkerIdField;
        
        private System.Nullable<System.Guid> voertuigIdField;
        
        private System.Nullable<System.Guid> statusIdField;
        
        private System.Nullable<System.Guid> serviceOrderIdField;
        
        /// <summary>
        /// DatumVan and DatumTot are stored independently; no setter here checks one against the
        /// other or requires both to be set.
        /// </summary>
        private System.Nullable<System.DateTime> datumVanField;
        
        private System.Nullable<System.DateTime> datumTotField;
        
        /// <summary>
        /// Non-nullable, so it reads false until assigned, unlike the nullable flags below.
        /// </summary>
        private bool geheleDagField;
        
        private string opmerkingField;
        
        private System.Nullable<System.Guid> afdelingIdField;
        
        /// <summary>
        /// Nullable flags have three distinct states; going from null to false counts as a change
        /// and raises a notification.
        /// </summary>
        private System.Nullable<bool> createOnDesktopField;
        
        private System.Nullable<bool> createOnMobileField;
        
        private bool appointmentDateInstanceField;
        
        private ServiceOrder serviceOrderField;
        
        private Relatie relatieField;
        
        /// <summary>
        /// Starts null; the class never creates the collection, so callers must assign one before
        /// adding dates.
        /// </summary>
        private System.Collections.Generic.ICollection<AfspraakDatum> appointmentDatesField;
        
        private AfspraakStatus stateField;
        
        private AfspraakActiviteit activityField;

        /// <summary>
        /// Primary key of the entity, stored in entityIdField.
        /// </summary>
        public System.Guid AfspraakId 
        {
            get
            {
                return this.entityIdField;
            }

            set
            {
                // Guid is a value type, so Equals compares the full value; assigning the same id
                // again raises nothing.
                if ((this.entityIdField.Equals(value) != true))
                {
                    this.entityIdField = value;
                    this.RaisePropertyChanged(nameof(AfspraakId));
                }
            }
        }
        
        public System.Nullable<System.Guid> RelatieId
        {
            get
            {
                return this.relatieIdField;
            }
            set
            {
                // object.Equals on a Nullable<Guid> treats two nulls as equal and null against any
                // Guid as different, so clearing a set key notifies while clearing an already-null
                // key does not.
                if ((object.Equals(this.relatieIdField, value) != true))
                {
                    this.relatieIdField = value;
                    this.RaisePropertyChanged(nameof(RelatieId));
                }
            }
        }
        
        public System.Nullable<System.Guid> ActiviteitId
        {
            get
            {
                return this.activiteitIdField;
            }
            set
            {
                if ((object.Equals(this.activiteitIdField, value) != true))
                {
                    this.activiteitIdField = value;
                    this.RaisePropertyChanged(nameof(ActiviteitId));
                }
            }
        }
        
        public System.Nullable<System.Guid> MedewerkerId
        {
            get
            {
                return this.medewerkerIdField;
            }
            set
            {
                if ((object.Equals(this.medewerkerIdField, value) != true))
                {
                    this.medewerkerIdField = value;
                    this.RaisePropertyChanged(nameof(MedewerkerId));
                }
            }
        }
        
        public System.Nullable<System.Guid> VoertuigId
        {
            get
            {
                return this.voertuigIdField;
            }
            set
            {
                if ((object.Equals(this.voertuigIdField, value) != true))
                {
                    this.voertuigIdField = value;
                    this.RaisePropertyChanged(nameof(VoertuigId));
                }
            }
        }
        
        public System.Nullable<System.Guid> StatusId
        {
            get
            {
                return this.statusIdField;
            }
            set
            {
                if ((object.Equals(this.statusIdField, value) != true))
                {
                    this.statusIdField = value;
                    this.RaisePropertyChanged(nameof(StatusId));
                }
            }
        }
        
        public System.Nullable<System.Guid> ServiceOrderId
        {
            get
            {
                return this.serviceOrderIdField;
            }
            set
            {
                if ((object.Equals(this.serviceOrderIdField, value) != true))
                {
                    this.serviceOrderIdField = value;
                    this.RaisePropertyChanged(nameof(ServiceOrderId));
                }
            }
        }
        
        public System.Nullable<System.DateTime> DatumVan
        {
            get
            {
                return this.datumVanField;
            }
            set
            {
                // DateTime equality compares ticks only and ignores Kind, so replacing a local
                // time with a UTC value of the same ticks counts as no change and raises nothing.
                if ((object.Equals(this.datumVanField, value) != true))
                {
                    this.datumVanField = value;
                    this.RaisePropertyChanged(nameof(DatumVan));
                }
            }
        }
        
        public System.Nullable<System.DateTime> DatumTot
        {
            get
            {
                return this.datumTotField;
            }
            set
            {
                if ((object.Equals(this.datumTotField, value) != true))
                {
                    this.datumTotField = value;
                    this.RaisePropertyChanged(nameof(DatumTot));
                }
            }
        }
        
        /// <summary>
        /// Plain bool, compared by value, so only a true/false flip notifies.
        /// </summary>
        public bool GeheleDag
        {
            get
            {
                return this.geheleDagField;
            }
            set
            {
                if ((this.geheleDagField.Equals(value) != true))
                {
                    this.geheleDagField = value;
                    this.RaisePropertyChanged(nameof(GeheleDag));
                }
            }
        }
        
        public string Opmerking
        {
            get
            {
                return this.opmerkingField;
            }
            set
            {
                // Ordinal comparison: a case-only edit such as "a" to "A" counts as a change, and
                // null differs from the empty string.
                if ((string.Equals(this.opmerkingField, value, StringComparison.Ordinal) != true))
                {
                    this.opmerkingField = value;
                    this.RaisePropertyChanged(nameof(Opmerking));
                }
            }
        }
        
        public System.Nullable<System.Guid> AfdelingId
        {
            get
            {
                return this.afdelingIdField;
            }
            set
            {
                if ((object.Equals(this.afdelingIdField, value) != true))
                {
                    this.afdelingIdField = value;
                    this.RaisePropertyChanged(nameof(AfdelingId));
                }
            }
        }
        
        public System.Nullable<bool> CreateOnDesktop
        {
            get
            {
                return this.createOnDesktopField;
            }
            set
            {
                if ((object.Equals(this.createOnDesktopField, value) != true))
                {
                    this.createOnDesktopField = value;
                    this.RaisePropertyChanged(nameof(CreateOnDesktop));
                }
            }
        }
        
        public System.Nullable<bool> CreateOnMobile
        {
            get
            {
                return this.createOnMobileField;
            }
            set
            {
                if ((object.Equals(this.createOnMobileField, value) != true))
                {
                    this.createOnMobileField = value;
                    this.RaisePropertyChanged(nameof(CreateOnMobile));
                }
            }
        }

        /// <summary>
        /// NotMapped keeps the flag out of the database mapping and JsonIgnore keeps it out of
        /// JSON, so it exists only on the in-memory object and a freshly deserialized instance
        /// starts with false.
        /// </summary>
        [NotMappedAttribute]
        [JsonIgnore]
        public bool AppointmentDateInstance
        {
            get
            {
                return this.appointmentDateInstanceField;
            }
            set
            {
                if ((this.appointmentDateInstanceField.Equals(value) != true))
                {
                    this.appointmentDateInstanceField = value;
                    this.RaisePropertyChanged(nameof(AppointmentDateInstance));
                }
            }
        }

        /// <summary>
        /// Only ServiceOrderId travels in JSON; setting this reference leaves ServiceOrderId
        /// untouched, and the reverse holds too.
        /// </summary>
        [JsonIgnore]
        public virtual ServiceOrder ServiceOrder
        {
            get
            {
                return this.serviceOrderField;
            }
            set
            {
                // For reference types object.Equals defers to the type's own Equals, so whether
                // another instance of the same order counts as a change depends on ServiceOrder's
                // equality, falling back to reference identity.
                if ((object.Equals(this.serviceOrderField, value) != true))
                {
                    this.serviceOrderField = value;
                    this.RaisePropertyChanged(nameof(ServiceOrder));
                }
            }
        }

        [JsonIgnore]
        public virtual Relatie Relatie
        {
            get
            {
                return this.relatieField;
            }
            set
            {
                if ((object.Equals(this.relatieField, value) != true))
                {
                    this.relatieField = value;
                    this.RaisePropertyChanged(nameof(Relatie));
                }
            }
        }

        /// <summary>
        /// Assigning a new collection with the same items still notifies unless the collection type
        /// overrides Equals; adding or removing items through the existing collection raises
        /// nothing here, because only this setter notifies.
        /// </summary>
        [JsonIgnore]
        public virtual ICollection<AfspraakDatum> AppointmentDates
        {
            get
            {
                return this.appointmentDatesField;
            }
            set
            {
                if ((object.Equals(this.appointmentDatesField, value) != true))
                {
                    this.appointmentDatesField = value;
                    this.RaisePropertyChanged(nameof(AppointmentDates));
                }
            }
        }

        /// <summary>
        /// State and Activity are the navigation counterparts of StatusId and ActiviteitId; like
        /// the others they are virtual, excluded from JSON and not synchronized with their keys.
        /// </summary>
        [JsonIgnore]
        public virtual AfspraakStatus State
        {
            get
            {
                return this.stateField;
            }
            set
            {
                if ((object.Equals(this.stateField, value) != true))
                {
                    this.stateField = value;
                    this.RaisePropertyChanged(nameof(State));
                }
            }
        }

        [JsonIgnore]
        public virtual AfspraakActiviteit Activity
        {
            get
            {
                return this.activityField;
            }
            set
            {
                if ((object.Equals(this.activityField, value) != true))
                {
                    this.activityField = value;
                    this.RaisePropertyChanged(nameof(Activity));
                }
            }
        }
    }

    /// <summary>
    /// Holds an id, Omschrijving, an optional numeric Color, the GeenWerkbareDag flag, a
    /// description with fallback and a collection of Afspraak.
    /// </summary>
    public class AfspraakActiviteit : PdaEntity
    {
        
        
        private System.Guid afspraakActiviteitIdField;
        
        private string omschrijvingField;
        
        /// <summary>
        /// Null means no colour value is stored; a change from null to 0 still notifies.
        /// </summary>
        private System.Nullable<int> colorField;
        
        private System.Nullable<bool> geenWerkbareDagField;
        
        /// <summary>
        /// Raw field that may be null or whitespace, in which case the getter substitutes
        /// Omschrijving.
        /// </summary>
        private string thirdLanguageDescriptionField;
        
        private ICollection<Afspraak> appointmentsField;

        public System.Guid AfspraakActiviteitId
        {
            get
            {
                return this.afspraakActiviteitIdField;
            }
            set
            {
                if ((this.afspraakActiviteitIdField.Equals(value) != true))
                {
                    this.afspraakActiviteitIdField = value;
                    this.RaisePropertyChanged(nameof(AfspraakActiviteitId));
                }
            }
        }
        
        public string Omschrijving
        {
            get
            {
                return this.omschrijvingField;
            }
            set
            {
                // ThirdLanguageDescription is raised as well because its getter falls back to
                // Omschrijving when its own field is blank, so anything bound to it must refresh.
                // It is raised even when the field holds its own text and the visible value did
                // not change.
                if ((string.Equals(this.omschrijvingField, value, StringComparison.Ordinal) != true))
                {
                    this.omschrijvingField = value;
                    this.RaisePropertyChanged(nameof(ThirdLanguageDescription));
                    this.RaisePropertyChanged(nameof(Omschrijving));
                }
            }
        }
        
        public System.Nullable<int> Color
        {
            get
            {
                return this.colorField;
            }
            set
            {
                if ((object.Equals(this.colorField, value) != true))
                {
                    this.colorField = value;
                    this.RaisePropertyChanged(nameof(Color));
                }
            }
        }
        
        /// <summary>
        /// Three-state flag: null, true and false each compare as different values.
        /// </summary>
        public System.Nullable<bool> GeenWerkbareDag
        {
            get
            {
                return this.geenWerkbareDagField;
            }
            set
            {
                if ((object.Equals(this.geenWerkbareDagField, value) != true))
                {
                    this.geenWerkbareDagField = value;
                    this.RaisePropertyChanged(nameof(GeenWerkbareDag));
                }
            }
        }

        public string ThirdLanguageDescription
        {
            get
            {
                // Example: with the field null and Omschrijving "Onderhoud" this returns
                // "Onderhoud"; with the field "Maintenance" it returns "Maintenance" whatever
                // Omschrijving holds.
                if (string.IsNullOrWhiteSpace(thirdLanguageDescriptionField))
                    return Omschrijving;
                return thirdLanguageDescriptionField;
            }
            set
            {
                // Compares against the effective value from the getter, not the raw field.
                // Example: field null and Omschrijving "X"; assigning "X" counts as equal, so the
                // field stays null and keeps following later Omschrijving changes.
                if ((string.Equals(this.ThirdLanguageDescription, value, StringComparison.Ordinal) != true))
                {
                    // A null or whitespace value copies the current Omschrijving into the field
                    // and so fixes it: with Omschrijving "X", assigning "" stores "X", and a later
                    // change of Omschrijving to "Y" still leaves this property returning "X". If
                    // Omschrijving is itself blank, the stored value is blank too and the fallback
                    // stays live.
                    if (string.IsNullOrWhiteSpace(value))
                        thirdLanguageDescriptionField = Omschrijving;
                    else
                        thirdLanguageDescriptionField = value;
                    
                    this.RaisePropertyChanged(nameof(ThirdLanguageDescription));
                }
            }
        }

        [JsonIgnore]
        public virtual ICollection<Afspraak> Appointments
        {
            get
            {
                return this.appointmentsField;
            }
            set
            {
                if ((object.Equals(this.appointmentsField, value) != true))
                {
                    this.appointmentsField = value;
                    this.RaisePropertyChanged(nameof(Appointments));
                }
            }
        }
    }

    /// <summary>
    /// One date range of an Afspraak, identified by AfspraakDatumId and tied to its parent through
    /// AfspraakId and the Afspraak reference.
    /// </summary>
    public class AfspraakDatum : PdaEntity
    {
        
        
        private System.Guid afspraakDatumIdField;
        
        /// <summary>
        /// Non-nullable, unlike the nullable keys on Afspraak, so this entity cannot express having
        /// no parent.
        /// </summary>
        private System.Guid afspraakIdField;
        
        private System.Nullable<System.DateTime> datumVanField;
        
        private System.Nullable<System.DateTime> datumTotField;

        /// <summary>
        /// Backing field for the Afspraak navigation property; the field name differs from the
        /// property name.
        /// </summary>
        private Afspraak appointmentField;

        public System.Guid AfspraakDatumId
        {
            get
            {
                return this.afspraakDatumIdField;
            }
            set
            {
                if ((this.afspraakDatumIdField.Equals(value) != true))
                {
                    this.afspraakDatumIdField = value;
                    this.RaisePropertyChanged(nameof(AfspraakDatumId));
                }
            }
        }
        
        public System.Guid AfspraakId
        {
            get
            {
                return this.afspraakIdField;
            }
            set
            {
                if ((this.afspraakIdField.Equals(value) != true))
                {
                    this.afspraakIdField = value;
                    this.RaisePropertyChanged(nameof(AfspraakId));
                }
            }
        }
        
        /// <summary>
        /// Same ticks-only DateTime comparison as on Afspraak; these values are independent of the
        /// parent's DatumVan and DatumTot, and nothing here copies between them.
        /// </summary>
        public System.Nullable<System.DateTime> DatumVan
        {
            get
            {
                return this.datumVanField;
            }
            set
            {
                if ((object.Equals(this.datumVanField, value) != true))
                {
                    this.datumVanField = value;
                    this.RaisePropertyChanged(nameof(DatumVan));
                }
            }
        }
        
        public System.Nullable<System.DateTime> DatumTot
        {
            get
            {
                return this.datumTotField;
            }
            set
            {
                if ((object.Equals(this.datumTotField, value) != true))
                {
                    this.datumTotField = value;
                    this.RaisePropertyChanged(nameof(DatumTot));
                }
            }
        }

        /// <summary>
        /// The property shares its name with its type; inside this class Afspraak refers to the
        /// property, so nameof yields the property name.
        /// </summary>
        [JsonIgnore]
        public virtual Afspraak Afspraak
        {
            get
            {
                return this.appointmentField;
            }
            set
            {
                if ((object.Equals(this.appointmentField, value) != true))
                {
                    this.appointmentField = value;
                    this.RaisePropertyChanged(nameof(Afspraak));
                }
            }
        }
    }

    /// <summary>
    /// Holds an id, Omschrijving, an optional Color and a collection of Afspraak. Unlike
    /// AfspraakActiviteit, its Omschrijving setter raises only its own name, since nothing here
    /// derives from it.
    /// </summary>
    public class AfspraakStatus : PdaEntity
    {
        
        
        private System.Guid afspraakStatusIdField;
        
        private string omschrijvingField;

        private System.Nullable<int> colorField;

        private ICollection<Afspraak> appointmentsField;
        
        public System.Guid AfspraakStatusId
        {
            get
            {
                return this.afspraakStatusIdField;
            }
            set
            {
                if ((this.afspraakStatusIdField.Equals(value) != true))
                {
                    this.afspraakStatusIdField = value;
                    this.RaisePropertyChanged(nameof(AfspraakStatusId));
                }
            }
        }
        
        public string Omschrijving
        {
            get
            {
                return this.omschrijvingField;
            }
            set
            {
                if ((string.Equals(this.omschrijvingField, value, StringComparison.Ordinal) != true))
                {
                    this.omschrijvingField = value;
                    // Only Omschrijving is raised, because no other property in this class reads
                    // it.
                    this.RaisePropertyChanged(nameof(Omschrijving));
                }
            }
        }

        public System.Nullable<int> Color
        {
            get
            {
                return this.colorField;
            }
            set
            {
                if ((object.Equals(this.colorField, value) != true))
                {
                    this.colorField = value;
                    this.RaisePropertyChanged(nameof(Color));
                }
            }
        }

        /// <summary>
        /// Kept out of JSON like every navigation property in the file, so a serialized status
        /// carries no Afspraak list; it also starts null until assigned.
        /// </summary>
        [JsonIgnore]
        public virtual ICollection<Afspraak> Appointments
        {
            get
            {
                return this.appointmentsField;
            }
            set
            {
                if ((object.Equals(this.appointmentsField, value) != true))
                {
                    this.appointmentsField = value;
                    this.RaisePropertyChanged(nameof(Appointments));
                }
            }
        }
    }
}
