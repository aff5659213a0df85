/*
 * Opens a new-appointment window built by the appointment window factory. Nothing is shown when
 * the factory returns null.
 */
using OfficeSuite.Calendar.Wpf.ServiceInterfaces.Appointments;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using System;
using System.Collections.Generic;
using System.Windows;

namespace OfficeSuite.Calendar.Wpf.Services
{
    internal class CalendarEventCreator : ICalendarEventCreator
    {
        private readonly IAppointmentWindowFactoryService appointmentWindowFactoryService;

        public CalendarEventCreator(IAppointmentWindowFactoryService appointmentWindowFactoryService)
        {
            this.appointmentWindowFactoryService = appointmentWindowFactoryService;
        }

        /// <summary>
        /// Leaves account and folder selection to the factory. The other parameters pass through
        /// unchanged.
        /// </summary>
        public void ShowCreatorWindow(Window parentWindow, DateTime startDate, DateTime endDate, bool isMeeting, bool isOnlineMeeting, IEnumerable<AccountRecipient> attendees, bool isAllDay)
        {
            appointmentWindowFactoryService.CreateCreatorWindow(parentWindow, startDate, endDate, isMeeting, isOnlineMeeting, attendees, isAllDay)?.Show(false);
        }

        /// <summary>
        /// Targets a given account and optional folder. A null folderId is forwarded as is, and its
        /// handling is left to the factory.
        /// </summary>
        public void ShowCreatorWindow(Window parentWindow, DateTime startDate, DateTime endDate, Account account, ulong? folderId, bool isMeeting, bool isOnlineMeeting, IEnumerable<AccountRecipient> attendees, bool isAllDay)
        {
            appointmentWindowFactoryService.CreateCreatorWindow(parentWindow, startDate, endDate, account, folderId, isMeeting, isOnlineMeeting, attendees, isAllDay)?.Show(false);
        }
    }
}
