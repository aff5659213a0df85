/*
 * Resource kinds as distinct power-of-two bits, so one value can combine several kinds with
 * bitwise OR; None means no bits.
 */
using System;

namespace OfficeSuite.Calendar.Domain
{
    [Flags]
    public enum ResourceTypes
    {
        None = 0,

        Collection = 1,

        Calendar = 2,

        ScheduleInbox = 4,

        ScheduleOutbox = 8,

        Notification = 16,

        Principal = 32,

        Shared = 64,

        AddressBook = 128,

        CalendarProxyRead = 256,

        CalendarProxyWrite = 512

    }
}
