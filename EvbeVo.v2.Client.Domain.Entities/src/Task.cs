/*
 * Holds a record with its own TaskId, an optional ParentId and Key, the required TaskedForId and
 * TaskedById, a Date, a DateTo, a CreatedOn date, three short codes, a remark and a completion
 * flag. Every setter returns early on an equal value; otherwise it stores the value and reports
 * the name to the inherited OnPropertyChanged. No setter checks one property against another.
 */
using EvbeVo.v2.Shared.Common.Models;

using System;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class task : PdaEntity
    {
        public System.Guid TaskId
        {
            get => _taskId;
            set
            {
                if (_taskId == value)
                {
                    return;
                }

                _taskId = value;
                OnPropertyChanged(nameof(TaskId));
            }
        }
        private System.Guid _taskId;

        public System.Guid? ParentId
        {
            get => _parentId;
            set
            {
                // ParentId and Key are nullable, so null and Guid.Empty are different values.
                // TaskedForId and TaskedById cannot be null and hold Guid.Empty until set.
                if (_parentId == value)
                {
                    return;
                }

                _parentId = value;
                OnPropertyChanged(nameof(ParentId));
            }
        }
        private System.Guid? _parentId;

        public System.Guid? Key
        {
            get => _key;
            set
            {
                if (_key == value)
                {
                    return;
                }

                _key = value;
                OnPropertyChanged(nameof(Key));
            }
        }
        private System.Guid? _key;

        public System.Guid TaskedForId
        {
            get => _taskedForId;
            set
            {
                if (_taskedForId == value)
                {
                    return;
                }

                _taskedForId = value;
                OnPropertyChanged(nameof(TaskedForId));
            }
        }
        private System.Guid _taskedForId;

        public System.Guid TaskedById
        {
            get => _taskedById;
            set
            {
                if (_taskedById == value)
                {
                    return;
                }

                _taskedById = value;
                OnPropertyChanged(nameof(TaskedById));
            }
        }
        private System.Guid _taskedById;

        public DateTime Date
        {
            get => _date;
            set
            {
                // DateTime equality compares ticks and ignores Kind, so assigning the same instant
                // with another Kind leaves the old Kind stored and raises nothing.
                if (_date == value)
                {
                    return;
                }

                _date = value;
                OnPropertyChanged(nameof(Date));
            }
        }
        private DateTime _date;

        public DateTime DateTo
        {
            get => _dateTo;
            set
            {
                // Nothing ties DateTo to Date, so an end earlier than the start is stored and
                // reported like any other value.
                if (_dateTo == value)
                {
                    return;
                }

                _dateTo = value;
                OnPropertyChanged(nameof(DateTo));
            }
        }
        private DateTime _dateTo;

        public DateTime CreatedOn
        {
            get => _createdOn;
            set
            {
                // CreatedOn changes only when assigned; nothing here fills it on construction, so
                // it stays DateTime.MinValue until set.
                if (_createdOn == value)
                {
                    return;
                }

                _createdOn = value;
                OnPropertyChanged(nameof(CreatedOn));
            }
        }
        private DateTime _createdOn;

        public short Type
        {
            get => _type;
            set
            {
                // Type, Status and Kind are plain shorts with no range check. Any value from
                // -32768 to 32767 is accepted, and only a different number notifies.
                if (_type == value)
                {
                    return;
                }

                _type = value;
                OnPropertyChanged(nameof(Type));
            }
        }
        private short _type;

        public short Status
        {
            get => _status;
            set
            {
                if (_status == value)
                {
                    return;
                }

                _status = value;
                OnPropertyChanged(nameof(Status));
            }
        }
        private short _status;

        public short Kind
        {
            get => _kind;
            set
            {
                if (_kind == value)
                {
                    return;
                }

                _kind = value;
                OnPropertyChanged(nameof(Kind));
            }
        }
        private short _kind;

        public string Remark
        {
            get => _remark;
            set
            {
                // Ordinal comparison: a remark changed only in case or whitespace counts as a
                // change, and null and "" are distinct.
                if (string.Equals(_remark, value, StringComparison.Ordinal))
                {
                    return;
                }

                _remark = value;
                OnPropertyChanged(nameof(Remark));
            }
        }
        private string _remark;

        public bool Completed
        {
            get => _completed;
            set
            {
                // Completed is independent of Status; setting one leaves the other as it was.
                if (_completed == value)
                {
                    return;
                }

                _completed = value;
                OnPropertyChanged(nameof(Completed));
            }
        }
        private bool _completed;
    }
}
