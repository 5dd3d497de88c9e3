/*
 * Holds one document-type record with change-notifying properties. Id is derived from
 * DocbeheerSoortId, and Version, CreatedAt, UpdatedAt and Deleted return fixed values, so their
 * setters only notify and store nothing. The remaining properties keep private fields, return
 * early when the value is unchanged, and otherwise store it and call the inherited
 * OnPropertyChanged.
 */
using System;
using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class DocumentBeheerSoort : PdaEntity
    {
        public string Id { get => DocbeheerSoortId.ToString(); set { if (!string.Equals(Id, value, StringComparison.Ordinal)) OnPropertyChanged(nameof(Id)); } }
        public byte[] Version { get => null; set { if (!Equals(Version, value)) OnPropertyChanged(nameof(Version)); } }
        public DateTimeOffset? CreatedAt { get => null; set { if (!Equals(CreatedAt, value)) OnPropertyChanged(nameof(CreatedAt)); } }
        public DateTimeOffset? UpdatedAt { get => null; set { if (!Equals(UpdatedAt, value)) OnPropertyChanged(nameof(UpdatedAt)); } }
        public bool? Deleted { get => false; set { if (!Equals(Deleted, value)) OnPropertyChanged(nameof(Deleted)); } }

        private Guid _docbeheerSoortId;
        public Guid DocbeheerSoortId
        {
            get => _docbeheerSoortId;
            set
            {
                if (_docbeheerSoortId == value) return;

                _docbeheerSoortId = value;
                // Id is reported first because its getter formats DocbeheerSoortId, so changing
                // the Guid also changes Id.
                OnPropertyChanged(nameof(Id));
                OnPropertyChanged(nameof(DocbeheerSoortId));
            }
        }

        private string _omschrijving;
        public string Omschrijving
        {
            get => _omschrijving;
            set
            {
                if (string.Equals(_omschrijving, value, StringComparison.Ordinal)) return;

                _omschrijving = value;
                OnPropertyChanged(nameof(Omschrijving));
            }
        }

        private int _sortering;
        /// <summary>
        /// nameof passes the lowercase name unchanged, so listeners must match "sortering" exactly.
        /// </summary>
        public int sortering
        {
            get => _sortering;
            set
            {
                // A new instance starts with sortering 0, so a first assignment of 0 raises
                // nothing.
                if (_sortering == value) return;

                _sortering = value;
                OnPropertyChanged(nameof(sortering));
            }
        }

        private string _verkorteCode;
        public string VerkorteCode
        {
            get => _verkorteCode;
            set
            {
                if (string.Equals(_verkorteCode, value, StringComparison.Ordinal)) return;

                _verkorteCode = value;
                OnPropertyChanged(nameof(VerkorteCode));
            }
        }

        private bool _kannietverwijderdWorden;
        public bool KannietverwijderdWorden
        {
            get => _kannietverwijderdWorden;
            set
            {
                // The field starts false, so only an actual switch between true and false is
                // reported.
                if (_kannietverwijderdWorden == value) return;

                _kannietverwijderdWorden = value;
                OnPropertyChanged(nameof(KannietverwijderdWorden));
            }
        }
    }
}
