/*
 * Sorts items by Id using CompareTo; BaseComparer applies the direction and puts groups first when
 * Ids are equal.
 */
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Wpf.CollectionView;

namespace OfficeSuite.Organizer.Wpf.Comparers
{
    public class IdComparer<T> : BaseComparer<T>
        where T : IHasId, IHasAccount
    {
        public IdComparer(OfficeSuite.Framework.SortDirection sortDirection)
            : base(sortDirection)
        {
        }

        protected override int CompareInternal(T x, T y)
        {
            return x.Id.CompareTo(y.Id);
        }
    }
}
