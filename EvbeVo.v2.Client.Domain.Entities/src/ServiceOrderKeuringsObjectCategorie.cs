/*
 * Stores a record of three Guid keys, a short number and an optional Guid, plus references to a
 * ServiceOrder, a StamtabelKeuringsObjectKenmerk and a collection of KeuringsObject. Every setter
 * writes its field and calls OnPropertyChanged with that property's name only when the new value
 * differs, so assigning the current value again raises no event. The three reference properties
 * carry JsonIgnore, so Newtonsoft.Json reads and writes only the scalar keys and values. No setter
 * checks that ServiceOrderId matches ServiceOrder.
 */
using EvbeVo.v2.Shared.Common.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class ServiceOrderKeuringsObjectCategorie : CustomIdPdaEntity
    {
        #region Fields

        private Guid id;
        private Guid serviceOrderId;
        private Guid keuringsObjectCategorieId;
        /// <summary>
        /// A short holds only -32768 to 32767, and the setter applies no further range check, so
        /// zero and negative values are stored as given.
        /// </summary>
        private short keuringsObjectFrequentie;
        /// <summary>
        /// Nullable, unlike the other keys, so "no value" is a distinct state from Guid.Empty.
        /// </summary>
        private Guid? relatieId;

        #endregion

        #region Navigation properties

        private ICollection<KeuringsObject> inspectionObjects;
        private StamtabelKeuringsObjectKenmerk stamtabelKeuringsObjectKenmerk;
        private ServiceOrder serviceOrder;

        #endregion

        #region Properties

        public Guid Id
        {
            get => id;
            set
            {
                // Guid comparison is by value, so a different Guid instance with the same bits
                // counts as no change.
                if (id != value)
                {
                    id = value;
                    OnPropertyChanged(nameof(Id));
                }
            }
        }

        public Guid ServiceOrderId
        {
            get => serviceOrderId;
            set
            {
                if (serviceOrderId != value)
                {
                    serviceOrderId = value;
                    OnPropertyChanged(nameof(ServiceOrderId));
                }
            }
        }

        public Guid KeuringsObjectCategorieId
        {
            get => keuringsObjectCategorieId;
            set
            {
                if (keuringsObjectCategorieId != value)
                {
                    keuringsObjectCategorieId = value;
                    OnPropertyChanged(nameof(KeuringsObjectCategorieId));
                }
            }
        }

        public short KeuringsObjectFrequentie
        {
            get => keuringsObjectFrequentie;
            set
            {
                if (keuringsObjectFrequentie != value)
                {
                    keuringsObjectFrequentie = value;
                    OnPropertyChanged(nameof(KeuringsObjectFrequentie));
                }
            }
        }

        public Guid? RelatieId
        {
            get => relatieId;
            set
            {
                // Equals(object, object) boxes both nullables: null against null is equal and
                // raises nothing, while null against Guid.Empty differs and raises the event.
                if (!Equals(relatieId, value))
                {
                    relatieId = value;
                    OnPropertyChanged(nameof(RelatieId));
                }
            }
        }

        /// <summary>
        /// Because of JsonIgnore this collection stays unset after deserializing from JSON and must
        /// be attached separately.
        /// </summary>
        [JsonIgnore]
        public virtual ICollection<KeuringsObject> InspectionObjects
        {
            get => inspectionObjects;
            set
            {
                // Unless the collection type overrides Equals, this is reference identity: adding
                // items to the same instance raises no event, but assigning a new collection
                // holding the same items does.
                if (!Equals(inspectionObjects, value))
                {
                    inspectionObjects = value;
                    OnPropertyChanged(nameof(InspectionObjects));
                }
            }
        }

        [JsonIgnore]
        public virtual StamtabelKeuringsObjectKenmerk StamtabelKeuringsObjectKenmerk
        {
            get => stamtabelKeuringsObjectKenmerk;
            set
            {
                if (!Equals(stamtabelKeuringsObjectKenmerk, value))
                {
                    stamtabelKeuringsObjectKenmerk = value;
                    OnPropertyChanged(nameof(StamtabelKeuringsObjectKenmerk));
                }
            }
        }

        [JsonIgnore]
        public virtual ServiceOrder ServiceOrder
        {
            get => serviceOrder;
            set
            {
                if (!Equals(serviceOrder, value))
                {
                    serviceOrder = value;
                    OnPropertyChanged(nameof(ServiceOrder));
                }
            }
        }

        #endregion
    }
}
