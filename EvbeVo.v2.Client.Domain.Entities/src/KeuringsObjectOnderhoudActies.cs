/*
 * Holds one maintenance-action record: a key, a short code, a description, an optional next repeat
 * date, a required result key and an optional action key. Each setter skips equal values, and
 * otherwise stores the value and passes the property name to the inherited SendPropertyChanged, so
 * only real changes are reported.
 */
using System;
using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class KeuringsObjectOnderhoudActies : PdaEntity
    {
        #region Fields
        private Guid _keuringsObjectOnderhoudActieId;
        private string _verkorteCode;
        private string _omschrijving;
        private DateTime? _eerstvolgendeHerhalingsdatum;
        private Guid _keuringsResultaatId;
        private Guid? _onderhoudActieId;
        #endregion

        #region Mapped Properties
        public Guid KeuringsObjectOnderhoudActieId
        {
            get => _keuringsObjectOnderhoudActieId;
            set
            {
                if (_keuringsObjectOnderhoudActieId == value) return;
                _keuringsObjectOnderhoudActieId = value;
                SendPropertyChanged(nameof(KeuringsObjectOnderhoudActieId));
            }
        }

        public string VerkorteCode
        {
            get => _verkorteCode;
            set
            {
                // String == compares ordinally and is case-sensitive, so a value that differs only
                // in letter case still counts as a change and notifies.
                if (_verkorteCode == value) return;
                _verkorteCode = value;
                SendPropertyChanged(nameof(VerkorteCode));
            }
        }

        public string Omschrijving
        {
            get => _omschrijving;
            set
            {
                if (_omschrijving == value) return;
                _omschrijving = value;
                SendPropertyChanged(nameof(Omschrijving));
            }
        }

        public DateTime? EerstvolgendeHerhalingsdatum
        {
            get => _eerstvolgendeHerhalingsdatum;
            set
            {
                // Nullable equality treats null as equal to null and never equal to a date. Two
                // dates compare by Ticks alone, so values that differ only in DateTimeKind count
                // as equal and send no notification.
                if (_eerstvolgendeHerhalingsdatum == value) return;
                _eerstvolgendeHerhalingsdatum = value;
                SendPropertyChanged(nameof(EerstvolgendeHerhalingsdatum));
            }
        }

        /// <summary>
        /// This key is non-nullable, unlike OnderhoudActieId below, so it always holds a Guid value
        /// and never null.
        /// </summary>
        public Guid KeuringsResultaatId
        {
            get => _keuringsResultaatId;
            set
            {
                if (_keuringsResultaatId == value) return;
                _keuringsResultaatId = value;
                SendPropertyChanged(nameof(KeuringsResultaatId));
            }
        }

        public Guid? OnderhoudActieId
        {
            get => _onderhoudActieId;
            set
            {
                if (_onderhoudActieId == value) return;
                _onderhoudActieId = value;
                SendPropertyChanged(nameof(OnderhoudActieId));
            }
        }

        #endregion
    }
}
