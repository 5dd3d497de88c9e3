/*
 * Stores one row linking an article id to optional category, kind, brand and type ids, with its
 * own Guid Id. Each setter raises OnPropertyChanged only when the value differs; the nullable ids
 * compare with Equals, so null replaced by null raises nothing.
 */
using EvbeVo.v2.Shared.Common.Models;
using System;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class StamtabelArtikelPerSoortCategorie : CustomIdPdaEntity
    {
        #region Fields

        private Guid id;
        /// <summary>
        /// Not nullable, so every row carries an article id, though Guid.Empty is not rejected.
        /// </summary>
        private Guid artikelId;
        private Guid? categorieId;
        private Guid? soortId;
        /// <summary>
        /// Merk and Type hold Guid keys, not text.
        /// </summary>
        private Guid? merk;
        private Guid? type;

        #endregion

        #region Properties

        public Guid Id
        {
            get => id;
            set
            {
                if (id != value)
                {
                    id = value;
                    OnPropertyChanged(nameof(Id));
                }
            }
        }

        public Guid ArtikelId
        {
            get => artikelId;
            set
            {
                if (artikelId != value)
                {
                    artikelId = value;
                    OnPropertyChanged(nameof(ArtikelId));
                }
            }
        }

        public Guid? CategorieId
        {
            get => categorieId;
            set
            {
                // Null and Guid.Empty count as different values here, so switching between them
                // raises the event.
                if (!Equals(categorieId, value))
                {
                    categorieId = value;
                    OnPropertyChanged(nameof(CategorieId));
                }
            }
        }

        public Guid? SoortId
        {
            get => soortId;
            set
            {
                if (!Equals(soortId, value))
                {
                    soortId = value;
                    OnPropertyChanged(nameof(SoortId));
                }
            }
        }

        public Guid? Merk
        {
            get => merk;
            set
            {
                if (!Equals(merk, value))
                {
                    merk = value;
                    OnPropertyChanged(nameof(Merk));
                }
            }
        }

        /// <summary>
        /// This property name hides nothing from object, since GetType is a method; only Type is
        /// raised on change.
        /// </summary>
        public Guid? Type
        {
            get => type;
            set
            {
                if (!Equals(type, value))
                {
                    type = value;
                    OnPropertyChanged(nameof(Type));
                }
            }
        }

        #endregion
    }
}
