/*
 * Records a single logged change with these fields: an integer key, a table name, six key strings,
 * an action type, a property name with its old and new values, the acting user and a timestamp.
 * Most setters store and notify like the other entities. Id, Version, CreatedAt, UpdatedAt and
 * Deleted are different: they hide the PdaEntity members with versions that store nothing and that
 * either derive their value from TableHistoryID and ActionDateTime or return constants. Because
 * new hides rather than overrides, code that reads these through a PdaEntity reference reaches the
 * base members instead.
 */
using EvbeVo.v2.Shared.Common.Models;

using System;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class TableHistory : PdaEntity
    {
        public int TableHistoryID
        {
            get => _tableHistoryID;
            set
            {
                if (_tableHistoryID == value)
                {
                    return;
                }

                // Id is computed from this field, so Id is reported as changed first, followed by
                // TableHistoryID itself.
                _tableHistoryID = value;
                OnPropertyChanged(nameof(Id));
                OnPropertyChanged(nameof(TableHistoryID));
            }
        }
        private int _tableHistoryID;

        public string TableName
        {
            get => _tableName;
            set
            {
                if (string.Equals(_tableName, value, StringComparison.Ordinal))
                {
                    return;
                }

                _tableName = value;
                OnPropertyChanged(nameof(TableName));
            }
        }
        private string _tableName;

        public string Key1
        {
            get => _key1;
            set
            {
                if (string.Equals(_key1, value, StringComparison.Ordinal))
                {
                    return;
                }

                _key1 = value;
                OnPropertyChanged(nameof(Key1));
            }
        }
        private string _key1;

        public string Key2
        {
            get => _key2;
            set
            {
                if (string.Equals(_key2, value, StringComparison.Ordinal))
                {
                    return;
                }

                _key2 = value;
                OnPropertyChanged(nameof(Key2));
            }
        }
        private string _key2;

        public string Key3
        {
            get => _key3;
            set
            {
                if (string.Equals(_key3, value, StringComparison.Ordinal))
                {
                    return;
                }

                _key3 = value;
                OnPropertyChanged(nameof(Key3));
            }
        }
        private string _key3;

        public string Key4
        {
            get => _key4;
            set
            {
                if (string.Equals(_key4, value, StringComparison.Ordinal))
                {
                    return;
                }

                _key4 = value;
                OnPropertyChanged(nameof(Key4));
            }
        }
        private string _key4;

        public string Key5
        {
            get => _key5;
            set
            {
                if (string.Equals(_key5, value, StringComparison.Ordinal))
                {
                    return;
                }

                _key5 = value;
                OnPropertyChanged(nameof(Key5));
            }
        }
        private string _key5;

        public string Key6
        {
            get => _key6;
            set
            {
                if (string.Equals(_key6, value, StringComparison.Ordinal))
                {
                    return;
                }

                _key6 = value;
                OnPropertyChanged(nameof(Key6));
            }
        }
        private string _key6;

        public string ActionType
        {
            get => _actionType;
            set
            {
                if (string.Equals(_actionType, value, StringComparison.Ordinal))
                {
                    return;
                }

                _actionType = value;
                OnPropertyChanged(nameof(ActionType));
            }
        }
        private string _actionType;

        public string Property
        {
            get => _property;
            set
            {
                if (string.Equals(_property, value, StringComparison.Ordinal))
                {
                    return;
                }

                _property = value;
                OnPropertyChanged(nameof(Property));
            }
        }
        private string _property;

        public string OldValue
        {
            get => _oldValue;
            set
            {
                if (string.Equals(_oldValue, value, StringComparison.Ordinal))
                {
                    return;
                }

                _oldValue = value;
                OnPropertyChanged(nameof(OldValue));
            }
        }
        private string _oldValue;

        public string NewValue
        {
            get => _newValue;
            set
            {
                if (string.Equals(_newValue, value, StringComparison.Ordinal))
                {
                    return;
                }

                _newValue = value;
                OnPropertyChanged(nameof(NewValue));
            }
        }
        private string _newValue;

        public string ActionUserName
        {
            get => _actionUserName;
            set
            {
                if (string.Equals(_actionUserName, value, StringComparison.Ordinal))
                {
                    return;
                }

                _actionUserName = value;
                OnPropertyChanged(nameof(ActionUserName));
            }
        }
        private string _actionUserName;

        public DateTime ActionDateTime
        {
            get => _actionDateTime;
            set
            {
                // DateTime equality compares ticks only and ignores Kind, so the same instant
                // given with another Kind is treated as unchanged and is not stored.
                if (_actionDateTime == value)
                {
                    return;
                }

                // CreatedAt and UpdatedAt both read this field, so their notifications are raised
                // along with its own.
                _actionDateTime = value;
                OnPropertyChanged(nameof(CreatedAt));
                OnPropertyChanged(nameof(UpdatedAt));
                OnPropertyChanged(nameof(ActionDateTime));
            }
        }
        private DateTime _actionDateTime;

        public new string Id
        {
            // Formats the integer key on every read; for example, 42 gives "42". There is no
            // separate backing field.
            get => TableHistoryID.ToString();
            set
            {
                // The value is only compared, never stored. With TableHistoryID at 42, assigning
                // "42" returns early, while assigning "7" raises a notification but Id still reads
                // "42". To change Id, set TableHistoryID.
                if (string.Equals(Id, value, StringComparison.Ordinal))
                {
                    return;
                }

                OnPropertyChanged(nameof(Id));
            }
        }

        public new byte[] Version
        {
            // Always returns null; this entity keeps no version bytes.
            get => null;
            set
            {
                // Two-argument Equals here is the static object.Equals, which is true for two
                // nulls. Because Version is always null, only assigning null returns early; any
                // array raises a notification and is not kept.
                if (Equals(Version, value))
                {
                    return;
                }

                OnPropertyChanged(nameof(Version));
            }
        }

        public new DateTimeOffset? CreatedAt
        {
            // An unset ActionDateTime (ticks zero) maps to a point a hundred years before the
            // current local time, recomputed on each read, so two reads can differ. Any other
            // value converts implicitly to DateTimeOffset, using the local offset for Local or
            // Unspecified kinds and a zero offset for Utc.
            get => ActionDateTime == default(DateTime) ? DateTime.Now.AddYears(-100) : ActionDateTime;
            set
            {
                // Nothing is stored: a differing value only triggers a notification, and reads go
                // on returning the value derived from ActionDateTime.
                if (CreatedAt == value)
                {
                    return;
                }

                OnPropertyChanged(nameof(CreatedAt));
            }
        }

        public new DateTimeOffset? UpdatedAt
        {
            // Uses the same derivation as CreatedAt, so once ActionDateTime is set, both return
            // the same instant.
            get => ActionDateTime == default(DateTime) ? DateTime.Now.AddYears(-100) : ActionDateTime;
            set
            {
                if (UpdatedAt == value)
                {
                    return;
                }

                OnPropertyChanged(nameof(UpdatedAt));
            }
        }

        public new bool? Deleted
        {
            // default(bool) is false, so this reads false and never null.
            get => default(bool);
            set
            {
                // Lifted comparison of false with the incoming value: assigning false returns
                // early. Assigning true or null raises a notification, yet the property still
                // reads false afterwards.
                if (Deleted == value)
                {
                    return;
                }

                OnPropertyChanged(nameof(Deleted));
            }
        }
    }
}
