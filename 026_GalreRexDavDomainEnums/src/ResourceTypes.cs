namespace GalreRex.Dav.Domain.Enums
{
    using System;

    /// <summary>
    /// Values are single bits so a resource can carry several, e.g. Collection | Calendar = 3.
    /// </summary>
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
        AddressBook = 0x80,
        CalendarProxyRead = 0x100,
        CalendarProxyWrite = 0x200,
        SharedOwner = 0x400,
        /// <summary>
        /// Later names of the address book, the calendar and the schedule outbox: a contacts folder (Collection | Folder,
        /// as the local account makes it) or address book takes contacts, a calendar that the user creates
        /// (Collection | CalendarRoot) takes events, and free-busy queries go to the schedule outbox.
        /// </summary>
        Folder = AddressBook,
        Address = AddressBook,
        CalendarRoot = Calendar,
        CalendarOutbox = ScheduleOutbox
    }
}
