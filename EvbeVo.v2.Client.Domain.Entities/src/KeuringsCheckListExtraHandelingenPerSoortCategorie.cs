using System;
using Newtonsoft.Json;

namespace EvbeVo.v2.Client.Domain.Entities
{
    /// <summary>
    /// Represents the extra actions per category a user can select
    /// </summary>
    public partial class KeuringsCheckListExtraHandelingenPerSoortCategorie : EvbeVo.v2.Shared.Common.Models.CustomIdPdaEntity
    {
        /// <summary>
        /// Backing fields; each setter below writes to its field only when the value differs, and
        /// only then raises a change notification.
        /// </summary>
        private Guid mId;
        private Guid mExtraHandelingId;
        private Guid? mCategorieId;
        private Guid? mSoortId;
        private KeuringsCheckListExtraHandelingen mAdditionalAction;
        private StamtabelKeuringsObjectKenmerk mCategory;
        private StamtabelKeuringsObjectKenmerk mKind;

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        /// <value>The identifier.</value>
        public Guid Id
        {
            // The setter returns early on an equal value, so listeners never see a change event
            // that leaves the value the same.
            get => this.mId;
            set
            {
                if (this.mId == value)
                {
                    return;
                }

                this.mId = value;
                this.OnPropertyChanged(b.Id);
            }
        }

        /// <summary>
        /// Gets or sets the extra handeling id.
        /// </summary>
        /// <value>The extra handeling identifier.</value>
        public Guid ExtraHandelingId
        {
            get => this.mExtraHandelingId;
            set
            {
                if (this.mExtraHandelingId == value)
                {
                    return;
                }

                this.mExtraHandelingId = value;
                this.OnPropertyChanged(b.ExtraHandelingId);
            }
        }

        /// <summary>
        /// Gets or sets the categorie id.
        /// </summary>
        /// <value>The categorie identifier.</value>
        public Guid? CategorieId
        {
            get => this.mCategorieId;
            set
            {
                // Nullable.Equals treats two nulls as equal and null versus a value as different,
                // so clearing an already empty id raises nothing.
                if (Nullable.Equals(this.mCategorieId, value))
                {
                    return;
                }

                this.mCategorieId = value;
                this.OnPropertyChanged(b.CategorieId);
            }
        }

        /// <summary>
        /// Gets or sets the soort id.
        /// </summary>
        /// <value>The soort identifier.</value>
        public Guid? SoortId
        {
            get => this.mSoortId;
            set
            {
                if (Nullable.Equals(this.mSoortId, value))
                {
                    return;
                }

                this.mSoortId = value;
                this.OnPropertyChanged(b.SoortId);
            }
        }

        /// <summary>
        /// Gets or sets the additional action.
        /// </summary>
        /// <value>The additional action.</value>
        [JsonIgnore]
        public virtual KeuringsCheckListExtraHandelingen AdditionalAction
        {
            get => this.mAdditionalAction;
            set
            {
                // object.Equals uses the Equals override of the referenced type if it has one,
                // otherwise reference identity; two distinct but equal instances then raise no
                // notification.
                if (object.Equals(this.mAdditionalAction, value))
                {
                    return;
                }

                this.mAdditionalAction = value;
                this.OnPropertyChanged(b.AdditionalAction);
            }
        }

        /// <summary>
        /// Gets or sets the category.
        /// </summary>
        /// <value>The category.</value>
        [JsonIgnore]
        public virtual StamtabelKeuringsObjectKenmerk Category
        {
            get => this.mCategory;
            set
            {
                if (object.Equals(this.mCategory, value))
                {
                    return;
                }

                this.mCategory = value;
                this.OnPropertyChanged(b.Category);
            }
        }

        /// <summary>
        /// Gets or sets the kind.
        /// </summary>
        /// <value>The kind.</value>
        [JsonIgnore]
        public virtual StamtabelKeuringsObjectKenmerk Kind
        {
            get => this.mKind;
            set
            {
                if (object.Equals(this.mKind, value))
                {
                    return;
                }

                this.mKind = value;
                this.OnPropertyChanged(b.Kind);
            }
        }
    }
}
