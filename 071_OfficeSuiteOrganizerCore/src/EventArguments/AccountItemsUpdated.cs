/*
 * Event data pairing an account with the modifications made to its items, typed by item and by
 * column.
 */
using System;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Data;


namespace OfficeSuite.Organizer.Core.EventArguments;
public class AccountItemsUpdated<T, TColumn>(Account account, IItemModifications<T, TColumn> modifications) : EventArgs where T : IDataItem
{
    public Account Account { get; } = account;

    public IItemModifications<T, TColumn> Modifications { get; } = modifications;
}
