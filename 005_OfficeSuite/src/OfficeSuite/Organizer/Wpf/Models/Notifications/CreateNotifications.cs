using System;
using System.Collections.Generic;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Wpf.Core;

namespace OfficeSuite.Organizer.Wpf.Models.Notifications
{
    /// <summary>
    /// Asks for the event creator window; what is left unset (times, account, folder) the window chooses.
    /// </summary>
    public class CreateEventNotification : Notification
    {
        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public bool IsAllDay { get; set; }

        public Account Account { get; set; }

        public ulong? FolderId { get; set; }

        public bool HasAttendees { get; set; }

        public bool IsOnlineMeeting { get; set; }

        public IEnumerable<AccountRecipient> Attendees { get; set; }
    }

    /// <summary>
    /// Asks for the contact creator window, in the given account and folder when they are set.
    /// </summary>
    public class CreateContactNotification : Notification
    {
        public Account Account { get; set; }

        public ulong? FolderId { get; set; }
    }

    /// <summary>
    /// Asks for the group creator window, in the given account and folder when they are set.
    /// </summary>
    public class CreateGroupNotification : Notification
    {
        public Account Account { get; set; }

        public ulong? FolderId { get; set; }
    }
}
