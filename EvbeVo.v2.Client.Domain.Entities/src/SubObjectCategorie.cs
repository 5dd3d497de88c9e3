/*
 * Holds its own Guid Id plus two optional Guid references, on top of CustomIdPdaEntity. Each
 * setter ignores equal values; otherwise it stores the value and reports the change through the
 * inherited OnPropertyChanged.
 */
using EvbeVo.v2.Shared.Common.Models;

namespace EvbeVo.v2.Client.Domain.Entities
{
    public class SubObjectCategorie : CustomIdPdaEntity
    {
        public System.Guid Id
        {
            get => _id;
            set
            {
                if (_id == value)
                {
                    return;
                }

                _id = value;
                OnPropertyChanged(nameof(Id));
            }
        }
        private System.Guid _id;

        public System.Guid? CategorieId
        {
            get => _categorieId;
            set
            {
                // Nullable comparison: null equals null, but null and Guid.Empty differ. Each
                // reference can be cleared or set on its own, and every real change notifies.
                if (_categorieId == value)
                {
                    return;
                }

                _categorieId = value;
                OnPropertyChanged(nameof(CategorieId));
            }
        }
        private System.Guid? _categorieId;

        public System.Guid? SubObjectCategorieId
        {
            get => _subObjectCategorieId;
            set
            {
                if (_subObjectCategorieId == value)
                {
                    return;
                }

                _subObjectCategorieId = value;
                OnPropertyChanged(nameof(SubObjectCategorieId));
            }
        }
        private System.Guid? _subObjectCategorieId;
    }
}
