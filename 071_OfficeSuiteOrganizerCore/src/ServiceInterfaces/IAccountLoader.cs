/*
 * Contract for loading a sequence of accounts, or one account chosen by its AccountType.
 */
using System.Collections.Generic;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Organizer.Core.ServiceInterfaces
{
    public interface IAccountLoader
    {
        IEnumerable<IAccount> LoadAccounts();

        IAccount LoadAccount(AccountType accountType);
    }
}
