/*
 * Compares promotions by Id alone; two nulls count as equal, and the hash code comes from the Id.
 */
using System.Collections.Generic;
using MiraLor.Promotions;

namespace AutoUpdate.Promotions
{
    public class PromotionEqualityComparer : IEqualityComparer<Promotion>
    {
        public bool Equals(Promotion x, Promotion y)
        {
            return x?.Id == y?.Id;
        }

        public int GetHashCode(Promotion promotion)
        {
            return promotion.Id.GetHashCode();
        }
    }
}
