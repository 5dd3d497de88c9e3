/*
 * Holds one StamtabelKeuringsObjectKenmerk record as a change-notifying object. Each property
 * setter compares the incoming value with the stored one and returns without effect when they
 * match; otherwise it stores the value and calls the base OnPropertyChanged with the property's
 * name. ThirdLanguageDescription is derived: it falls back to Omschrijving while its own field is
 * blank, so the Omschrijving setter also raises a change for it. The three virtual navigation
 * properties at the end are marked JsonIgnore, so Newtonsoft.Json leaves them out while the scalar
 * properties are serialized.
 */
using System;
using System.Collections.Generic;
using EvbeVo.v2.Shared.Common.Models;
using Newtonsoft.Json;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class StamtabelKeuringsObjectKenmerk : PdaEntity
    {
        /// <summary>
        /// Assigning a backing field directly skips both the equality check and the change
        /// notification, so code in this class goes through the property setters.
        /// </summary>
        private Guid mKenmerkId;
        private string mOmschrijving;
        private Guid? mParentId;
        private string mVerkortecode;
        private string mGroep;
        private string mParentgroep;
        private string mCYSANO_Sleutel;
        private Guid? mKeuringsSoortId;
        private string mOmschrijvingEngels;
        private bool? mHistory;
        private short? mInhoud;
        private short? mEenheid;
        private short? mTypeAccuId;
        private short? mTypeLampId;
        private string mThirdLanguageDescription;
        private ICollection<ServiceOrder> mServiceOrders;
        private StamtabelKeuringsObjectKenmerkConfig mStamtabelKeuringsObjectKenmerkConfig;
        private AnnotationIcons mAnnotationIcon;

        public Guid KenmerkId
        {
            get => mKenmerkId;
            set
            {
                // Guid is a value type, so == compares values, and assigning the same id again
                // raises no notification.
                if (mKenmerkId == value)
                    return;
                mKenmerkId = value;
                OnPropertyChanged(nameof(KenmerkId));
            }
        }
        public string Omschrijving
        {
            get => mOmschrijving;
            set
            {
                // String == compares contents ordinally and case-sensitively, so an equal string
                // built elsewhere raises nothing, while null and empty count as different values.
                if (mOmschrijving == value)
                    return;
                mOmschrijving = value;
                // ThirdLanguageDescription returns Omschrijving whenever its own field is null,
                // empty or whitespace, so an Omschrijving change may change it too. This
                // notification is raised even when stored third-language text leaves that
                // property's value as it was.
                OnPropertyChanged(nameof(ThirdLanguageDescription));
                OnPropertyChanged(nameof(Omschrijving));
            }
        }
        public Guid? ParentId
        {
            get => mParentId;
            set
            {
                // Lifted == on Guid? treats two nulls as equal and a null as never equal to a
                // Guid, so moving between null and Guid.Empty does raise a change.
                if (mParentId == value)
                    return;
                mParentId = value;
                OnPropertyChanged(nameof(ParentId));
            }
        }
        public string Verkortecode
        {
            get => mVerkortecode;
            set
            {
                if (mVerkortecode == value)
                    return;
                mVerkortecode = value;
                OnPropertyChanged(nameof(Verkortecode));
            }
        }
        public string Groep
        {
            get => mGroep;
            set
            {
                if (mGroep == value)
                    return;
                mGroep = value;
                OnPropertyChanged(nameof(Groep));
            }
        }
        public string Parentgroep
        {
            get => mParentgroep;
            set
            {
                if (mParentgroep == value)
                    return;
                mParentgroep = value;
                OnPropertyChanged(nameof(Parentgroep));
            }
        }
        public string CYSANO_Sleutel
        {
            get => mCYSANO_Sleutel;
            set
            {
                if (mCYSANO_Sleutel == value)
                    return;
                mCYSANO_Sleutel = value;
                OnPropertyChanged(nameof(CYSANO_Sleutel));
            }
        }
        public Guid? KeuringsSoortId
        {
            get => mKeuringsSoortId;
            set
            {
                if (mKeuringsSoortId == value)
                    return;
                mKeuringsSoortId = value;
                OnPropertyChanged(nameof(KeuringsSoortId));
            }
        }
        
        public string OmschrijvingEngels
        {
            get => mOmschrijvingEngels;
            set
            {
                if (mOmschrijvingEngels == value)
                    return;
                mOmschrijvingEngels = value;
                OnPropertyChanged(nameof(OmschrijvingEngels));
            }
        }

        public bool? History
        {
            get => mHistory;
            set
            {
                // Three states: null and false are distinct, so switching between them stores the
                // value and notifies.
                if (mHistory == value)
                    return;
                mHistory = value;
                OnPropertyChanged(nameof(History));
            }
        }
        public short? Inhoud
        {
            get => mInhoud;
            set
            {
                if (mInhoud == value)
                    return;
                mInhoud = value;
                OnPropertyChanged(nameof(Inhoud));
            }
        }
        public short? Eenheid
        {
            get => mEenheid;
            set
            {
                if (mEenheid == value)
                    return;
                mEenheid = value;
                OnPropertyChanged(nameof(Eenheid));
            }
        }
        public short? TypeAccuId
        {
            get => mTypeAccuId;
            set
            {
                if (mTypeAccuId == value)
                    return;
                mTypeAccuId = value;
                OnPropertyChanged(nameof(TypeAccuId));
            }
        }
        public short? TypeLampId
        {
            get => mTypeLampId;
            set
            {
                if (mTypeLampId == value)
                    return;
                mTypeLampId = value;
                OnPropertyChanged(nameof(TypeLampId));
            }
        }
        
        public string ThirdLanguageDescription
        {
            // Whitespace-only text also counts as missing: with Omschrijving "Lamp" and the field
            // " ", the getter returns "Lamp".
            get => string.IsNullOrWhiteSpace(mThirdLanguageDescription) ? Omschrijving : mThirdLanguageDescription;
            set
            {
                // Compares with the getter, not the field, so assigning the current fallback does
                // nothing. With the field null and Omschrijving "Lamp", setting "Lamp" stores
                // nothing, and the property keeps following Omschrijving.
                if (ThirdLanguageDescription == value)
                    return;
                // An empty value is stored as given, so the getter keeps falling back to
                // Omschrijving and later Omschrijving changes show through.
                mThirdLanguageDescription = value;
                OnPropertyChanged(nameof(ThirdLanguageDescription));
            }
        }

        /// <summary>
        /// JsonIgnore keeps this collection out of Newtonsoft.Json output and input, and virtual
        /// lets subclasses override it.
        /// </summary>
        [JsonIgnore]
        public virtual ICollection<ServiceOrder> ServiceOrders
        {
            get => mServiceOrders;
            set
            {
                // Static object.Equals treats two nulls as equal and otherwise defers to the
                // value's own Equals, so the collection type decides what counts as unchanged.
                if (Equals(mServiceOrders, value))
                    return;
                mServiceOrders = value;
                OnPropertyChanged(nameof(ServiceOrders));
            }
        }

        [JsonIgnore]
        public virtual StamtabelKeuringsObjectKenmerkConfig StamtabelKeuringsObjectKenmerkConfig
        {
            get => mStamtabelKeuringsObjectKenmerkConfig;
            set
            {
                if (Equals(mStamtabelKeuringsObjectKenmerkConfig, value))
                    return;
                mStamtabelKeuringsObjectKenmerkConfig = value;
                OnPropertyChanged(nameof(StamtabelKeuringsObjectKenmerkConfig));
            }
        }
        
        [JsonIgnore]
        public virtual AnnotationIcons AnnotationIcon
        {
            get => mAnnotationIcon;
            set
            {
                if (Equals(mAnnotationIcon, value))
                    return;
                mAnnotationIcon = value;
                OnPropertyChanged(nameof(AnnotationIcon));
            }
        }
    }
}
