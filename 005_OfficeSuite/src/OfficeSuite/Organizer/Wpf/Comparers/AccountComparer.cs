/*
 * Sorts items by their account's Id; BaseComparer applies the sort direction and the group
 * tie-break.
 */
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Wpf.CollectionView;

namespace OfficeSuite.Organizer.Wpf.Comparers
{
    public class AccountComparer<T> : BaseComparer<T>
        where T : IHasAccount
    {
       public AccountComparer(OfficeSuite.Framework.SortDirection sortDirection)
            : base(sortDirection)
        {
        }

        protected override int CompareInternal(T x, T y)
        {
            // When both accounts are present their Ids are compared. An item without an account
            // sorts first (-1 or 1 before the direction flip), and two missing accounts give 0.
            if (x.Account != null & y.Account != null)
            {
                return x.Account.Id.CompareTo(y.Account.Id);
            }
            else if (x.Account == null && y.Account != null)
            {
                return -1;
            }
            else if (x.Account != null && y.Account == null)
            {
                return 1;
            }

            return 0;
        }
    }
}
