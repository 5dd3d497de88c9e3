/*
 * Holds a CategorieId and five free-text label strings as a change-notifying entity built on
 * PdaEntity. Each setter compares the incoming value with the stored one and returns early when
 * they match. Otherwise it stores the value and passes the property's name to the inherited
 * OnPropertyChanged, so listeners hear only real changes. No setter trims, validates or limits its
 * input.
 */
using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class StamtabelLabelsOptioneleVelden : PdaEntity
    {
        public System.Guid CategorieId
        {
            get => _categorieId;
            set
            {
                // Guid equality is by value, so assigning a fresh copy of the same identifier
                // raises nothing. Guid.Empty is accepted like any other value.
                if (_categorieId == value)
                {
                    return;
                }

                _categorieId = value;
                OnPropertyChanged(nameof(CategorieId));
            }
        }
        private System.Guid _categorieId;

        public string LabelOptioneelVeld1
        {
            get => _labelOptioneelVeld1;
            set
            {
                // Ordinal comparison works character by character and is case-sensitive, so
                // changing "Label" to "label" counts as a change and notifies. Two nulls compare
                // equal and stay silent, while null and the empty string are distinct, so
                // switching between them also notifies.
                if (string.Equals(_labelOptioneelVeld1, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _labelOptioneelVeld1 = value;
                OnPropertyChanged(nameof(LabelOptioneelVeld1));
            }
        }
        private string _labelOptioneelVeld1;

        public string LabelOptioneelVeld2
        {
            get => _labelOptioneelVeld2;
            set
            {
                if (string.Equals(_labelOptioneelVeld2, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _labelOptioneelVeld2 = value;
                OnPropertyChanged(nameof(LabelOptioneelVeld2));
            }
        }
        private string _labelOptioneelVeld2;

        public string LabelOptioneelVeld3
        {
            get => _labelOptioneelVeld3;
            set
            {
                if (string.Equals(_labelOptioneelVeld3, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _labelOptioneelVeld3 = value;
                OnPropertyChanged(nameof(LabelOptioneelVeld3));
            }
        }
        private string _labelOptioneelVeld3;

        public string LabelOptioneelVeld4
        {
            get => _labelOptioneelVeld4;
            set
            {
                if (string.Equals(_labelOptioneelVeld4, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _labelOptioneelVeld4 = value;
                OnPropertyChanged(nameof(LabelOptioneelVeld4));
            }
        }
        private string _labelOptioneelVeld4;

        public string LabelOptioneelVeld5
        {
            get => _labelOptioneelVeld5;
            set
            {
                if (string.Equals(_labelOptioneelVeld5, value, System.StringComparison.Ordinal))
                {
                    return;
                }

                _labelOptioneelVeld5 = value;
                OnPropertyChanged(nameof(LabelOptioneelVeld5));
            }
        }
        private string _labelOptioneelVeld5;
    }
}
