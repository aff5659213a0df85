/*
 * Bundles the filter columns with the chosen account folders and derives the distinct accounts
 * those folders belong to.
 */
using OfficeSuite.Organizer.Wpf.Enums;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Organizer.Common.Data;
using AccountFolder = OfficeSuite.Organizer.Core.AccountFolder;

namespace OfficeSuite.Organizer.Wpf;

public class FilterOptions(IEnumerable<AccountFolder> accountFolders, FilterColumns filterColumns)
{
    public FilterColumns Columns { get; } = filterColumns;
    public IEnumerable<AccountFolder> AccountFolders { get; } = accountFolders;
    /// <summary>
    /// When accountFolders is null, Accounts is null as well; otherwise it is a lazy query that is
    /// evaluated again on each enumeration.
    /// </summary>
    public IEnumerable<Account> Accounts { get; } = accountFolders?.Select(f => f.Account).Distinct();
}
