/*
 * Holds an identifier, a description, a code, a boolean flag and an optional ParentMagId. Each of
 * them sits behind a setter that returns early on an equal value; otherwise the setter stores the
 * value and reports the property name through the inherited OnPropertyChanged.
 */
using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class StamtabelMagazijn : PdaEntity
    {
        public System.Guid MagazijnId
        {
            get => _magazijnId;
            set
            {
                if (_magazijnId == value)
                {
                    return;
                }

                _magazijnId = value;
                OnPropertyChanged(nameof(MagazijnId));
            }
        }
        private System.Guid _magazijnId;

        public string Omschrijving
        {
            get => _omschrijving;
            set
            {
                if (string.Equals(_omschrijving, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _omschrijving = value;
                OnPropertyChanged(nameof(Omschrijving));
            }
        }
        private string _omschrijving;

        public bool History
        {
            get => _history;
            set
            {
                // With a bool, only a real flip from false to true or back reaches the
                // notification; assigning the current value again is silent.
                if (_history == value)
                {
                    return;
                }

                _history = value;
                OnPropertyChanged(nameof(History));
            }
        }
        private bool _history;

        public string MagCode
        {
            get => _magCode;
            set
            {
                // Ordinal comparison means codes that differ only in case, such as "A1" and "a1",
                // are treated as different and notify.
                if (string.Equals(_magCode, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _magCode = value;
                OnPropertyChanged(nameof(MagCode));
            }
        }
        private string _magCode;

        public System.Guid? ParentMagId
        {
            get => _parentMagId;
            set
            {
                // Lifted nullable comparison: null equals null, but null and Guid.Empty differ.
                // Clearing a ParentMagId that holds Guid.Empty therefore notifies, and so does the
                // reverse.
                if (_parentMagId == value)
                {
                    return;
                }

                _parentMagId = value;
                OnPropertyChanged(nameof(ParentMagId));
            }
        }
        private System.Guid? _parentMagId;
    }
}
