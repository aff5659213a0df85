/*
 * Bit flags recording auto-configuration outcomes; each value is a power of two, so Started |
 * Cancelled is 1 + 2 = 3.
 */
using System;

namespace OfficeSuite.Organizer.App.Wizard
{
    [Flags]
    public enum AutoConfigurationAnalytics
    {
        None = 0,
        Started = 1,
        Cancelled = 2,
        FailedToExecute = 4,
        FailedToFindRecords = 8,
        FoundConnectableRecords = 16,
        FoundAuthenticatableRecords = 32
    }
}
