/*
 * Represents a project that refers to a debtor, an inspection address, a contact person and a
 * responsible employee by Guid. It also holds a number, a description, start and end dates, short
 * type, phase and status codes, and a completed flag. Setters store a new value only when it
 * differs from the current one, then call the inherited OnPropertyChanged. The two date setters
 * also announce the read-only formatted-date properties. Those properties compute their text from
 * the dates on every read and keep no state of their own.
 */
using System;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class ProjectMain : EvbeVo.v2.Shared.Common.Models.CustomIdPdaEntity
    {
        /// <summary>
        /// The Guid fields are non-nullable, so an unset reference holds Guid.Empty rather than
        /// null.
        /// </summary>
        private Guid privateId;
        private Guid privateDebtorId;
        private Guid privateInspectionAddressId;
        private Guid privateContactpersonId;
        private string privateNumber;
        /// <summary>
        /// Unset dates hold DateTime.MinValue, and the formatted properties render it like any
        /// other date.
        /// </summary>
        private DateTime privateStartDate;
        private DateTime privateEndDate;
        private Guid privateResponsibleEmployeeId;
        private string privateDescription;
        private short privateTypeId;
        private short privatePhaseId;
        private short privateStatusId;
        private bool privateCompleted;

        public Guid Id
        {
            get { return privateId;}
            set
            {
                if (privateId == value)
                    return;

                privateId = value;

                OnPropertyChanged(() => Id);
            }
        }

        public Guid DebtorId
        {
            get { return privateDebtorId;}
            set
            {
                if (privateDebtorId == value)
                    return;

                privateDebtorId = value;

                OnPropertyChanged(() => DebtorId);
            }
        }

        public Guid InspectionAddressId
        {
            get { return privateInspectionAddressId;}
            set
            {
                if (privateInspectionAddressId == value)
                    return;

                privateInspectionAddressId = value;

                OnPropertyChanged(() => InspectionAddressId);
            }
        }

        public Guid ContactpersonId
        {
            get { return privateContactpersonId;}
            set
            {
                if (privateContactpersonId == value)
                    return;

                privateContactpersonId = value;

                OnPropertyChanged(() => ContactpersonId);
            }
        }

        public string Number
        {
            get { return privateNumber;}
            set
            {
                if (string.Equals(privateNumber, value, StringComparison.Ordinal))
                    return;

                privateNumber = value;

                OnPropertyChanged(() => Number);
            }
        }

        public DateTime StartDate
        {
            get { return privateStartDate;}
            set
            {
                // DateTime.Equals compares ticks only. A value that differs solely in its Kind is
                // treated as unchanged and is not stored.
                if (DateTime.Equals(privateStartDate, value))
                    return;

                privateStartDate = value;

                // FormatedStartDate has no field or setter of its own, so this call is the only
                // way listeners learn that its text changed. It fires before the StartDate
                // notification.
                OnPropertyChanged(() => FormatedStartDate);
                OnPropertyChanged(() => StartDate);
            }
        }

        public DateTime EndDate
        {
            get { return privateEndDate;}
            set
            {
                if (DateTime.Equals(privateEndDate, value))
                    return;

                privateEndDate = value;

                // Works like StartDate: the formatted end date is announced together with the raw
                // value.
                OnPropertyChanged(() => FormatedEndDate);
                OnPropertyChanged(() => EndDate);
            }
        }

        public Guid ResponsibleEmployeeId
        {
            get { return privateResponsibleEmployeeId;}
            set
            {
                if (privateResponsibleEmployeeId == value)
                    return;

                privateResponsibleEmployeeId = value;

                OnPropertyChanged(() => ResponsibleEmployeeId);
            }
        }

        public string Description
        {
            get { return privateDescription;}
            set
            {
                if (string.Equals(privateDescription, value, StringComparison.Ordinal))
                    return;

                privateDescription = value;

                OnPropertyChanged(() => Description);
            }
        }

        public short TypeId
        {
            get { return privateTypeId;}
            set
            {
                // The short codes compare by value, and an unset type, phase or status holds 0.
                if (privateTypeId == value)
                    return;

                privateTypeId = value;

                OnPropertyChanged(() => TypeId);
            }
        }

        public short PhaseId
        {
            get { return privatePhaseId;}
            set
            {
                if (privatePhaseId == value)
                    return;

                privatePhaseId = value;

                OnPropertyChanged(() => PhaseId);
            }
        }

        public short StatusId
        {
            get { return privateStatusId;}
            set
            {
                if (privateStatusId == value)
                    return;

                privateStatusId = value;

                OnPropertyChanged(() => StatusId);
            }
        }

        public bool Completed
        {
            get { return privateCompleted;}
            set
            {
                if (privateCompleted == value)
                    return;

                privateCompleted = value;

                OnPropertyChanged(() => Completed);
            }
        }

        public string FormatedStartDate
        {
            get
            {
                // The custom format writes a two-digit day, a two-digit month and a four-digit
                // year, joined by literal hyphens. The time of day is dropped, so two start dates
                // on the same day but at different times give identical text. The setter still
                // treats such a change as a new value and notifies.
                return StartDate.ToString("dd-MM-yyyy");
            }
        }

        public string FormatedEndDate
        {
            get
            {
                return EndDate.ToString("dd-MM-yyyy");
            }
        }
    }
}
