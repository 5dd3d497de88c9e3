/*
 * Holds a StamtabelKeuringsObjectKenmerkConfig record whose setters skip equal values and
 * otherwise store the value and call OnPropertyChanged. It carries both a KenmerkId and a
 * JsonIgnore navigation property to StamtabelKeuringsObjectKenmerk. Neither setter updates the
 * other, so callers keep the two consistent.
 */
using EvbeVo.v2.Shared.Common.Models;
using Newtonsoft.Json;
using System;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class StamtabelKeuringsObjectKenmerkConfig : CustomIdPdaEntity
    {
        private Guid mId;
        private Guid mKenmerkId;
        private short mLevensduur;
        private StamtabelKeuringsObjectKenmerk mStamtabelKeuringsObjectKenmerk;


        public Guid Id
        {
            get => mId;
            set
            {
                if (mId == value)
                    return;

                mId = value;
                OnPropertyChanged(nameof(Id));
            }
        }
        public Guid KenmerkId
        {
            get => mKenmerkId;
            set
            {
                if (mKenmerkId == value)
                    return;

                mKenmerkId = value;
                OnPropertyChanged(nameof(KenmerkId));
            }
        }
        /// <summary>
        /// Non-nullable short, so an unset Levensduur reads 0 rather than null.
        /// </summary>
        public short Levensduur
        {
            get => mLevensduur;
            set
            {
                if (mLevensduur == value)
                    return;

                mLevensduur = value;
                OnPropertyChanged(nameof(Levensduur));
            }
        }

        [JsonIgnore]
        public virtual StamtabelKeuringsObjectKenmerk StamtabelKeuringsObjectKenmerk
        {
            get => mStamtabelKeuringsObjectKenmerk;
            set
            {
                // object.Equals counts null to null as no change, and otherwise relies on the
                // entity's Equals.
                if (Equals(mStamtabelKeuringsObjectKenmerk, value))
                    return;

                mStamtabelKeuringsObjectKenmerk = value;
                OnPropertyChanged(nameof(StamtabelKeuringsObjectKenmerk));
            }
        }
    }
}
