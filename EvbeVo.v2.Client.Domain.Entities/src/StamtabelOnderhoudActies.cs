/*
 * Holds an identifier, a tag string, a shortened code, an optional sort number and a description.
 * Each setter skips equal values; otherwise it stores the value and reports the change through the
 * inherited OnPropertyChanged.
 */
using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class StamtabelOnderhoudActies : PdaEntity
    {
        public System.Guid OnderhoudActieId
        {
            get => _onderhoudActieId;
            set
            {
                if (_onderhoudActieId == value)
                {
                    return;
                }

                _onderhoudActieId = value;
                OnPropertyChanged(nameof(OnderhoudActieId));
            }
        }
        private System.Guid _onderhoudActieId;

        public string TagId
        {
            get => _tagId;
            set
            {
                // Ordinal comparison, so tag strings that differ only in case or by a trailing
                // space, like "T1" and "T1 ", count as changes.
                if (string.Equals(_tagId, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _tagId = value;
                OnPropertyChanged(nameof(TagId));
            }
        }
        private string _tagId;

        public string VerkorteCode
        {
            get => _verkorteCode;
            set
            {
                if (string.Equals(_verkorteCode, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _verkorteCode = value;
                OnPropertyChanged(nameof(VerkorteCode));
            }
        }
        private string _verkorteCode;

        public int? Sortering
        {
            get => _sortering;
            set
            {
                // Lifted int? comparison: null and 0 are different, so clearing a Sortering of 0
                // notifies, while assigning null over null does not. Nothing here limits the
                // range, and negative numbers or the same number on several rows are stored as
                // given.
                if (_sortering == value)
                {
                    return;
                }

                _sortering = value;
                OnPropertyChanged(nameof(Sortering));
            }
        }
        private int? _sortering;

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
    }
}
