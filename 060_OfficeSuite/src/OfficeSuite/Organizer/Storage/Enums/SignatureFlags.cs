/*
 * Bit flags that can combine, e.g. UserDefined | Deleted = 6.
 */
using System;
namespace OfficeSuite.Organizer.Storage.Enums
{
    [Flags]
    public enum SignatureFlags
    {
        None = 0,
        SystemDefault = 1,
        UserDefined = 2,
        Deleted = 4
    }
}
