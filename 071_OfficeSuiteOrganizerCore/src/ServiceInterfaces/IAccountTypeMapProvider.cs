/*
 * Looks up an AccountTypeMapping in either direction: by AccountType value, or by the .NET Type it
 * maps to.
 */
using System;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Organizer.Core.ServiceInterfaces
{
    public interface IAccountTypeMapProvider
    {
        AccountTypeMapping GetMappingByAccountType(AccountType accountType);

        AccountTypeMapping GetMappingByMappedAccountType(Type mappedAccountType);
    }
}
