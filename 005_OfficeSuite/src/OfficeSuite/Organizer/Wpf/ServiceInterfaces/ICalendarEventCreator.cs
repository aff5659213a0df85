/*
 * Opens the window for creating a calendar event from a time range, meeting and online-meeting
 * flags, attendees and an all-day flag.
 */
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.Core;
using System;
using System.Collections.Generic;
using System.Windows;

namespace OfficeSuite.Organizer.Wpf.ServiceInterfaces
{
    public interface ICalendarEventCreator
    {
        void ShowCreatorWindow(Window parentWindow, DateTime startDate, DateTime endDate,
            bool isMeeting, bool isOnlineMeeting, IEnumerable<AccountRecipient> attendees, bool isAllDay);

        /// <summary>
        /// This overload also takes an account and a nullable folder id, which the shorter overload
        /// leaves out.
        /// </summary>
        void ShowCreatorWindow(Window parentWindow, DateTime startDate, DateTime endDate, Account account,
            ulong? folderId, bool isMeeting, bool isOnlineMeeting, IEnumerable<AccountRecipient> attendees, bool isAllDay);
    }
}
