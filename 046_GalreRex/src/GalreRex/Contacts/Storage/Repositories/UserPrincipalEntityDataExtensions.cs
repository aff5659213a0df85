/*
 * Every branch of the switch throws, so Set never changes a UserPrincipal entity, whichever column
 * is passed.
 */
using System;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Organizer.Data;

namespace OfficeSuite.Contacts.Storage.Repositories;

public static class UserPrincipalEntityDataExtensions
{
    public static void Set(this UserPrincipal item, in ColumnValue<UserPrincipalColumn> value)
    {
        switch (value.Column)
        {
            // Id throws InvalidOperationException, while Principal, PrincipalRoot,
            // IsCurrentPrincipal and the default branch throw NotImplementedException. A caller
            // that catches only one of these exception types won't catch every case.
            case UserPrincipalColumn.Id:
                throw new InvalidOperationException("Setting UserPrincipalColumn.Id is forbidden.");
            case UserPrincipalColumn.Principal:
                throw new NotImplementedException("Setting UserPrincipalColumn.Principal is forbidden.");
            case UserPrincipalColumn.PrincipalRoot:
                throw new NotImplementedException("Setting UserPrincipalColumn.PrincipalRoot is forbidden.");
            case UserPrincipalColumn.IsCurrentPrincipal:
                throw new NotImplementedException("Setting UserPrincipalColumn.IsCurrentPrincipal is forbidden.");
            default:
                throw new NotImplementedException($"Unsupported type UserPrincipalColumn.{value.Column}");
        }
    }
}
