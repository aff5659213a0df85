/*
 * Bit flags, so an account can combine Mail, Calendar, Contacts and IsLocal, with None being zero.
 */
using System;

namespace OfficeSuite.Organizer.Common.Enums
{
    [Flags]
    public enum AccountType
    {
        None = 0,
        Mail = 1,
        Calendar = 2,
        Contacts = 4,
        IsLocal = 8
    }
}
