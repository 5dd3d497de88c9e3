/*
 * Orders checklist items and treats items with the same CheckListVraagId as equal. Null items sort
 * last. Items with a higher StatusId come first, then items with a lower Sorteervolgorde, then
 * items that have these values ahead of items that lack them. Remaining ties fall back to
 * CheckListVraagId.
 */
using EvbeVo.v2.Client.Domain.Entities;
using System.Collections.Generic;

namespace EvbeVo.v2.Client.BusinessLogic.Datamodels
{
    public class ChecklistItemComparer : IComparer<ChecklistItem>, IEqualityComparer<ChecklistItem>
    {
        public int Compare(ChecklistItem x, ChecklistItem y)
        {
            if (x == null)
            {
                return 1;
            }

            if (y == null)
            {
                return -1;
            }

            // This also returns 0 when both ids are null, so such items count as duplicates.
            if (x.Item.CheckListVraagId == y.Item.CheckListVraagId)
            {
                return 0;
            }

            if (((int?)x.Item.StatusId != (int?)y.Item.StatusId) && x.Item.StatusId != null && y.Item.StatusId != null)
            {
                // This sorts in descending order: StatusId 3 against 1 gives 1 - 3 = -2, so the
                // item with status 3 comes first.
                return y.Item.StatusId.Value - x.Item.StatusId.Value;
            }

            if (((int?)x.Item.Sorteervolgorde != (int?)y.Item.Sorteervolgorde) && x.Item.Sorteervolgorde != null && y.Item.Sorteervolgorde != null)
            {
                return x.Item.Sorteervolgorde.Value - y.Item.Sorteervolgorde.Value;
            }

            if (y.Item.StatusId == null && x.Item.StatusId != null)
            {
                return -1;
            }

            if (x.Item.StatusId == null && y.Item.StatusId != null)
            {
                return 1;
            }

            if (x.Item.Sorteervolgorde == null && y.Item.Sorteervolgorde != null)
            {
                return 1;
            }

            if (y.Item.Sorteervolgorde == null && x.Item.Sorteervolgorde != null)
            {
                return -1;
            }

            // A null id on x alone yields 0, so Equals reports such a pair as equal.
            if (x.Item.CheckListVraagId == null)
            {
                return 0;
            }

            return x.Item.CheckListVraagId.Value.CompareTo(y.Item.CheckListVraagId);
        }

        public bool Equals(ChecklistItem x, ChecklistItem y)
        {
            return Compare(x, y) == 0;
        }

        /// <summary>
        /// Consistent with Equals for items with the same id; items without an Item or id all hash
        /// to 0.
        /// </summary>
        public int GetHashCode(ChecklistItem obj)
        {
            return obj.Item?.CheckListVraagId?.GetHashCode() ?? 0;
        }
    }
}
