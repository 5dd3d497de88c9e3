/*
 * Holds a note category as a change-notifying entity. Each setter stores a new value and raises
 * OnPropertyChanged with its NotitiesCategorieProperties key, but only when the value differs: the
 * description by ordinal comparison, and the key by Guid ==. The nullable sort order, inactive
 * flag and colour are compared with object.Equals.
 */
namespace EvbeVo.v2.Client.Domain.Entities
{
    using System;
    using EvbeVo.v2.Shared.Common.Models;

    /// <summary>
    /// NotitiesCategorie entity.
    /// </summary>
    public partial class NotitiesCategorie : CustomIdPdaEntity
    {
        #region Backing fields

        /// <summary>
        /// Starts as Guid.Empty until a key is assigned.
        /// </summary>
        private Guid id;
        private string omschrijving;
        /// <summary>
        /// Null when no sort position is set, and distinct from 0.
        /// </summary>
        private int? sorteervolgorde;
        /// <summary>
        /// Stored inverted: true means the category is not active, while null is a third state
        /// separate from false.
        /// </summary>
        private bool? nietActief;
        /// <summary>
        /// Stored as a plain nullable int. Nothing here converts or checks it.
        /// </summary>
        private int? color;

        #endregion

        /// <summary>
        /// NotitiesCategorie Id. Also a foreign key.
        /// </summary>
        public Guid Id
        {
            get { return this.id; }
            set
            {
                if (this.id == value)
                {
                    return;
                }

                this.id = value;
                this.OnPropertyChanged(NotitiesCategorieProperties.Id);
            }
        }

        /// <summary>
        /// Free text describing the note category.
        /// </summary>
        public string Omschrijving
        {
            get { return this.omschrijving; }
            set
            {
                // Ordinal comparison, so "Werk" to "werk" is a change that raises a notification.
                if (string.Equals(this.omschrijving, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.omschrijving = value;
                this.OnPropertyChanged(NotitiesCategorieProperties.Omschrijving);
            }
        }

        /// <summary>
        /// Default sorting order.
        /// </summary>
        public int? Sorteervolgorde
        {
            get { return this.sorteervolgorde; }
            set
            {
                // Boxed int? comparison: null to 0 raises a notification, while 3 to 3 does not.
                if (Equals(this.sorteervolgorde, value))
                {
                    return;
                }

                this.sorteervolgorde = value;
                this.OnPropertyChanged(NotitiesCategorieProperties.Sorteervolgorde);
            }
        }

        /// <summary>
        /// Flag if the note category is inactive.
        /// </summary>
        public bool? NietActief
        {
            get { return this.nietActief; }
            set
            {
                // Changing from null to false raises a notification, even though both states mean
                // the category is not flagged inactive.
                if (Equals(this.nietActief, value))
                {
                    return;
                }

                this.nietActief = value;
                this.OnPropertyChanged(NotitiesCategorieProperties.NietActief);
            }
        }

        /// <summary>
        /// A color to easily identify the note category.
        /// </summary>
        public int? Color
        {
            get { return this.color; }
            set
            {
                if (Equals(this.color, value))
                {
                    return;
                }

                this.color = value;
                this.OnPropertyChanged(NotitiesCategorieProperties.Color);
            }
        }
    }
}
