/*
 * Declares the operations a schedule view uses to change stored appointments: add, update and
 * delete an EventDataset for an account, with deletion options or email-sending options. Three
 * events report appointments that were created, deleted or updated.
 */
using System.Diagnostics.CodeAnalysis;
using OfficeSuite.Calendar.Core.Sync.Services.Data.Options;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Organizer.Common.Data;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.ScheduleView;

namespace OfficeSuite.Organizer.Wpf.Controls.ScheduleView
{
    using System;
    using EventArguments;

    public interface IScheduleViewController
    {
        event EventHandler<AppointmentCreatedEventArgs> AppointmentCreated;
        event EventHandler<AppointmentDeletedEventArgs> AppointmentDeleted;
        event EventHandler<AppointmentUpdatedEventArgs> AppointmentUpdated;

        void DeleteAppointment(Account account, EventDataset dataset, DeleteAppointmentOptions options);

        void AddAppointment(Account account, EventDataset dataset);

        void UpdateAppointment(Account account,
            EventDataset dataset,
            SendEmailOptions sendEmailOptions);
    }
}
