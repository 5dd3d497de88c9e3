/*
 * Holds a StamtabelkenmerkCategorieOpties record keyed by a long Id and carrying a KenmerkId, with
 * one change-notifying property per value. Every setter compares the new value with its backing
 * field and returns when they are equal; otherwise it stores the value and calls OnPropertyChanged
 * with its own name. The flags split into plain bool properties, which default to false, and the
 * nullable NietInPlanning, which can also hold null. No property reads another, so each setter
 * raises exactly one notification.
 */
using EvbeVo.v2.Shared.Common.Models;
using System;
using Newtonsoft.Json;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class StamtabelkenmerkCategorieOpties : CustomIdPdaEntity
    {
        /// <summary>
        /// A long, unlike the Guid Id of StamtabelKeuringsObjectKenmerkConfig, so a new instance
        /// starts at 0.
        /// </summary>
        private long mId;
        private Guid mKenmerkId;
        private bool mNietSynchroniseren;
        private bool mCheckListSynchroniseren;
        private bool mNietMeetellen;
        private bool mSubObjectAlsOnderdeel;
        private Guid? mSoortId;
        private string mStatusKeuringNL;
        private string mStatusKeuringEN;
        private bool? mNietInPlanning;
        private Guid? mCatBijDoorboeken;
        private short? mStandaardFrequentie;
        private Guid? mNotitieCategorieId;

        public long Id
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
        /// A non-nullable bool reads false until set, so a freshly created object has
        /// NietSynchroniseren, CheckListSynchroniseren, NietMeetellen and SubObjectAlsOnderdeel all
        /// false.
        /// </summary>
        public bool NietSynchroniseren
        {
            get => mNietSynchroniseren;
            set
            {
                if (mNietSynchroniseren == value)
                    return;

                mNietSynchroniseren = value;
                OnPropertyChanged(nameof(NietSynchroniseren));
            }
        }
        
        public bool CheckListSynchroniseren
        {
            get => mCheckListSynchroniseren;
            set
            {
                if (mCheckListSynchroniseren == value)
                    return;

                mCheckListSynchroniseren = value;
                OnPropertyChanged(nameof(CheckListSynchroniseren));
            }
        }
        public bool NietMeetellen
        {
            get => mNietMeetellen;
            set
            {
                if (mNietMeetellen == value)
                    return;

                mNietMeetellen = value;
                OnPropertyChanged(nameof(NietMeetellen));
            }
        }
        public bool SubObjectAlsOnderdeel
        {
            get => mSubObjectAlsOnderdeel;
            set
            {
                if (mSubObjectAlsOnderdeel == value)
                    return;

                mSubObjectAlsOnderdeel = value;
                OnPropertyChanged(nameof(SubObjectAlsOnderdeel));
            }
        }
        public Guid? SoortId
        {
            get => mSoortId;
            set
            {
                if (mSoortId == value)
                    return;

                mSoortId = value;
                OnPropertyChanged(nameof(SoortId));
            }
        }
        
        /// <summary>
        /// StatusKeuringNL and StatusKeuringEN are stored independently, and neither falls back to
        /// the other when null or empty.
        /// </summary>
        public string StatusKeuringNL
        {
            get => mStatusKeuringNL;
            set
            {
                if (mStatusKeuringNL == value)
                    return;

                mStatusKeuringNL = value;
                OnPropertyChanged(nameof(StatusKeuringNL));
            }
        }
        
        public string StatusKeuringEN
        {
            get => mStatusKeuringEN;
            set
            {
                if (mStatusKeuringEN == value)
                    return;

                mStatusKeuringEN = value;
                OnPropertyChanged(nameof(StatusKeuringEN));
            }
        }

        /// <summary>
        /// Nullable, so null is a third state distinct from false, and moving from null to false
        /// raises a change.
        /// </summary>
        public bool? NietInPlanning
        {
            get => mNietInPlanning;
            set
            {
                if (mNietInPlanning == value)
                    return;

                mNietInPlanning = value;
                OnPropertyChanged(nameof(NietInPlanning));
            }
        }
        /// <summary>
        /// Guid? is compared with lifted ==, so null equals null and a null never equals
        /// Guid.Empty.
        /// </summary>
        public Guid? CatBijDoorboeken
        {
            get => mCatBijDoorboeken;
            set
            {
                if (mCatBijDoorboeken == value)
                    return;

                mCatBijDoorboeken = value;
                OnPropertyChanged(nameof(CatBijDoorboeken));
            }
        }
        /// <summary>
        /// There is no range check: any short or null is stored, including 0 or negative values.
        /// </summary>
        public short? StandaardFrequentie
        {
           get => mStandaardFrequentie;
            set
            {
                if (mStandaardFrequentie == value)
                    return;

                mStandaardFrequentie = value;
                OnPropertyChanged(nameof(StandaardFrequentie));
            }
        }
        /// <summary>
        /// Same pattern as CatBijDoorboeken: null clears the value, and repeated nulls raise
        /// nothing.
        /// </summary>
        public Guid? NotitieCategorieId
        {
           get => mNotitieCategorieId;
            set
            {
                if (mNotitieCategorieId == value)
                    return;

                mNotitieCategorieId = value;
                OnPropertyChanged(nameof(NotitieCategorieId));
            }
        }
    }
}
