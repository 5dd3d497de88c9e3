/*
 * Holds one settings record with a name, a text value, an optional binary value, an optional
 * employee id and an optional integer code. Each setter compares the incoming value with the
 * stored one and returns early when they match, so reassigning the same value stores nothing and
 * calls no notification. Otherwise it stores the value and passes an expression naming the
 * property to the inherited OnPropertyChanged.
 */
using System;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class PdaInstellingen : EvbeVo.v2.Shared.Common.Models.CustomIdPdaEntity
    {
        private int privateId;
        private string privateSetting;
        private string privateValue;
        private byte[] privateBinValue;
        private Guid? privateMedewerkerId;
        private int? privateCode;

        public int Id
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

        public string Setting
        {
            get { return privateSetting;}
            set
            {
                // Ordinal comparison works on raw characters, so changing "a" to "A" counts as a
                // change. Two nulls compare equal, so clearing a setting that is already null
                // stays silent.
                if (string.Equals(privateSetting, value, StringComparison.Ordinal))
                    return;

                privateSetting = value;

                OnPropertyChanged(() => Setting);
            }
        }

        public string Value
        {
            get { return privateValue;}
            set
            {
                if (string.Equals(privateValue, value, StringComparison.Ordinal))
                    return;

                privateValue = value;

                OnPropertyChanged(() => Value);
            }
        }

        public byte[] BinValue
        {
            get { return privateBinValue;}
            set
            {
                // The static object.Equals treats two nulls as equal but otherwise uses array
                // reference equality. A different array with identical bytes still counts as a
                // change and notifies. Filling the current array in place and assigning it again
                // does not notify.
                if (Equals(privateBinValue, value))
                    return;

                privateBinValue = value;

                OnPropertyChanged(() => BinValue);
            }
        }

        public Guid? MedewerkerId
        {
            get { return privateMedewerkerId;}
            set
            {
                // Nullable.Equals treats two nulls as equal and compares the Guids by value when
                // both are set.
                if (Nullable.Equals(privateMedewerkerId, value))
                    return;

                privateMedewerkerId = value;

                OnPropertyChanged(() => MedewerkerId);
            }
        }

        public int? Code
        {
            get { return privateCode;}
            set
            {
                if (Nullable.Equals(privateCode, value))
                    return;

                privateCode = value;

                OnPropertyChanged(() => Code);
            }
        }
    }
}
