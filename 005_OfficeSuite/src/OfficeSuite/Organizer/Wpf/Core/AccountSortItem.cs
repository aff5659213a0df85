/*
 * Abstract base that pairs an account with its sort and filter settings; the direction starts as
 * Descending, while SortType and FilterColumns start at their enums' default values.
 */
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Wpf.Enums;

namespace OfficeSuite.Organizer.Wpf.Core
{
    public abstract class AccountSortItem : IHasAccount
    {
        public AccountSortItem(Account account)
        {
            Account = account;
        }

        public SortType SortType { get; set; }

        public SortDirection SortDirection { get; set; } = SortDirection.Descending;

        public FilterColumns FilterColumns { get; set; }

        public Account Account { get; set; }
    }
}
