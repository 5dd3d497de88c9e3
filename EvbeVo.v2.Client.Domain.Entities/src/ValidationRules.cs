/*
 * Holds a rule with its own Guid, an optional CheckKey, Entity and Property strings, a
 * PropertyName string, a Mandatory flag and a BlockValues string. Each setter skips equal values;
 * otherwise it stores the value and passes the name to the inherited OnPropertyChanged. All
 * strings are stored as given, without parsing or validation.
 */
using System;

using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class ValidationRules : PdaEntity
    {
        public Guid ValidationRuleId
        {
            get => _validationRuleId;
            set
            {
                if (_validationRuleId == value)
                {
                    return;
                }

                _validationRuleId = value;
                OnPropertyChanged(nameof(ValidationRuleId));
            }
        }
        private Guid _validationRuleId;

        public Guid? CheckKey
        {
            get => _checkKey;
            set
            {
                // Nullable Guid: null and Guid.Empty are different values, so switching between
                // them notifies.
                if (_checkKey == value)
                {
                    return;
                }

                _checkKey = value;
                OnPropertyChanged(nameof(CheckKey));
            }
        }
        private Guid? _checkKey;

        public string Entity
        {
            get => _entity;
            set
            {
                // Ordinal, case-sensitive comparison: "Artikel" and "artikel" count as different,
                // so a change in case alone is stored and notified.
                if (string.Equals(_entity, value, StringComparison.Ordinal))
                {
                    return;
                }

                _entity = value;
                OnPropertyChanged(nameof(Entity));
            }
        }
        private string _entity;

        public string Property
        {
            get => _property;
            set
            {
                if (string.Equals(_property, value, StringComparison.Ordinal))
                {
                    return;
                }

                // Property and PropertyName are separate fields; setting one leaves the other
                // unchanged.
                _property = value;
                OnPropertyChanged(nameof(Property));
            }
        }
        private string _property;

        public string PropertyName
        {
            get => _propertyName;
            set
            {
                if (string.Equals(_propertyName, value, StringComparison.Ordinal))
                {
                    return;
                }

                _propertyName = value;
                OnPropertyChanged(nameof(PropertyName));
            }
        }
        private string _propertyName;

        public bool Mandatory
        {
            get => _mandatory;
            set
            {
                // Only a flip of Mandatory notifies; assigning the current value again is silent.
                if (_mandatory == value)
                {
                    return;
                }

                _mandatory = value;
                OnPropertyChanged(nameof(Mandatory));
            }
        }
        private bool _mandatory;

        public string BlockValues
        {
            get => _blockValues;
            set
            {
                // BlockValues is kept as one string and nothing here interprets its contents; null
                // and "" compare as different.
                if (string.Equals(_blockValues, value, StringComparison.Ordinal))
                {
                    return;
                }

                _blockValues = value;
                OnPropertyChanged(nameof(BlockValues));
            }
        }
        private string _blockValues;
    }
}
