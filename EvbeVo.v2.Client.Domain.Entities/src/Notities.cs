/*
 * Holds a note as a change-notifying entity derived from CustomIdPdaEntity. Each property setter
 * compares the new value with its backing field. It returns when they are equal, and otherwise
 * stores the value and raises OnPropertyChanged with the NotitiesProperties key for that property.
 * The note text is compared ordinally. Every other nullable property goes through object.Equals,
 * so null-to-null is no change and null-to-value is one. The related category, relation, status,
 * employee, service order and offer are held only as nullable Guid keys, not as object references.
 */
namespace EvbeVo.v2.Client.Domain.Entities
{
    using System;
    using EvbeVo.v2.Shared.Common.Models;

    /// <summary>
    /// Note entity.
    /// </summary>
    public partial class Notities : CustomIdPdaEntity
    {
        #region Backing fields

        /// <summary>
        /// The key is kept in this class's own field and starts as Guid.Empty until assigned.
        /// </summary>
        private Guid id;
        private Guid? categorieId;
        private Guid? relatieId;
        private Guid? statusId;
        private string notitie;
        /// <summary>
        /// Null until a number is assigned. Nothing in this class generates it.
        /// </summary>
        private int? notitieNummer;
        private DateTime? datum;
        private Guid? aangenomenDoor;
        private Guid? toegewezenAan;
        private Guid? serviceOrderId;
        private Guid? offerteId;

        #endregion

        /// <summary>
        /// Note Id. Also a foreign key.
        /// </summary>
        public Guid Id
        {
            get { return this.id; }
            set
            {
                // Assigning the current key again returns before OnPropertyChanged, so re-saving
                // the same Id raises no notification.
                if (this.id == value)
                {
                    return;
                }

                this.id = value;
                this.OnPropertyChanged(NotitiesProperties.Id);
            }
        }

        public Guid? CategorieId
        {
            get { return this.categorieId; }
            set
            {
                // A null category is allowed and is kept distinct from any assigned key.
                if (Equals(this.categorieId, value))
                {
                    return;
                }

                this.categorieId = value;
                this.OnPropertyChanged(NotitiesProperties.CategorieId);
            }
        }

        /// <summary>
        /// Foreign key to relation to the relation login is mapped to (each debtor represents a relation). 
        /// </summary>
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
                this.OnPropertyChanged(NotitiesProperties.RelatieId);
            }
        }

        public Guid? StatusId
        {
            get { return this.statusId; }
            set
            {
                if (Equals(this.statusId, value))
                {
                    return;
                }

                this.statusId = value;
                this.OnPropertyChanged(NotitiesProperties.StatusId);
            }
        }

        /// <summary>
        /// The free text of the note. 
        /// </summary>
        public string Notitie
        {
            get { return this.notitie; }
            set
            {
                // Ordinal comparison counts any whitespace or case difference in the free text as
                // a change, so each edit to the text raises a notification.
                if (string.Equals(this.notitie, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.notitie = value;
                this.OnPropertyChanged(NotitiesProperties.Notitie);
            }
        }

        /// <summary>
        /// Identification Number generated for this note.
        /// </summary>
        public int? NotitieNummer
        {
            get { return this.notitieNummer; }
            set
            {
                // object.Equals boxes both int? values, so 5 to 5 returns early and null to 0
                // counts as a change.
                if (Equals(this.notitieNummer, value))
                {
                    return;
                }

                this.notitieNummer = value;
                this.OnPropertyChanged(NotitiesProperties.NotitieNummer);
            }
        }

        public DateTime? Datum
        {
            get { return this.datum; }
            set
            {
                // DateTime equality ignores Kind. A value with the same ticks but a different Kind
                // is neither stored nor notified.
                if (Equals(this.datum, value))
                {
                    return;
                }

                this.datum = value;
                this.OnPropertyChanged(NotitiesProperties.Datum);
            }
        }

        /// <summary>
        /// The employee who has completed the note. By default, the current user is set here. 
        /// </summary>
        public Guid? AangenomenDoor
        {
            get { return this.aangenomenDoor; }
            set
            {
                // The setter accepts any value, including null. It holds only the employee key,
                // not an employee object.
                if (Equals(this.aangenomenDoor, value))
                {
                    return;
                }

                this.aangenomenDoor = value;
                this.OnPropertyChanged(NotitiesProperties.AangenomenDoor);
            }
        }

        /// <summary>
        /// The employee to whom this notes has been assigned. 
        /// </summary>
        public Guid? ToegewezenAan
        {
            get { return this.toegewezenAan; }
            set
            {
                // Uses the same null-aware comparison as AangenomenDoor, so unassigning (value to
                // null) raises a notification.
                if (Equals(this.toegewezenAan, value))
                {
                    return;
                }

                this.toegewezenAan = value;
                this.OnPropertyChanged(NotitiesProperties.ToegewezenAan);
            }
        }

        public Guid? ServiceOrderId
        {
            get { return this.serviceOrderId; }
            set
            {
                // The service order link and the offer link below are separate nullable keys.
                // Setting one does not clear the other.
                if (Equals(this.serviceOrderId, value))
                {
                    return;
                }

                this.serviceOrderId = value;
                this.OnPropertyChanged(NotitiesProperties.ServiceOrderId);
            }
        }

        public Guid? OfferteId
        {
            get { return this.offerteId; }
            set
            {
                if (Equals(this.offerteId, value))
                {
                    return;
                }

                this.offerteId = value;
                this.OnPropertyChanged(NotitiesProperties.OfferteId);
            }
        }
    }
}
