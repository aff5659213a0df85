/*
 * Applies appointment deletions, creations and updates from the schedule view to the matching
 * calendar account's event store, then announces each change through an event. Each operation
 * first resolves the account through the application. It does nothing when no account is found or
 * when the dataset is null or empty. Otherwise it raises its event with the same account and
 * dataset it was given.
 */
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Common.Data;
using System;
using System.Linq;
using OfficeSuite.Calendar.Core.Sync.Services.Data.Options;
using Telerik.Windows.Controls;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView;
using OfficeSuite.Organizer.Wpf.Controls.ScheduleView.EventArguments;

namespace OfficeSuite.Calendar.Wpf.Controls.ScheduleView
{
    internal class ScheduleViewController : IScheduleViewController
    {
        private readonly ICalendarApplication application;

        public ScheduleViewController(ICalendarApplication application)
        {
            this.application = application;
        }

        public event EventHandler<AppointmentCreatedEventArgs> AppointmentCreated;
        public event EventHandler<AppointmentDeletedEventArgs> AppointmentDeleted;
        public event EventHandler<AppointmentUpdatedEventArgs> AppointmentUpdated;

        public void DeleteAppointment(Account account, EventDataset dataset, DeleteAppointmentOptions options)
        {
            // The injected application is cast to IApplication to reach the generic account
            // lookup, which yields null when nothing matches and stops the operation.
            var calendarAccount = ((IApplication)application).GetAccount<ICalendarAccount>(account);
            if (calendarAccount != null && dataset != null && dataset.Any())
            {
                // Marking as deleted returns no success flag here, so AppointmentDeleted is raised
                // whenever the guard passes, unlike add and update.
                calendarAccount.Events.MarkEventsAsDeleted(dataset, options.SendEmail);
                AppointmentDeleted?.Invoke(this, new AppointmentDeletedEventArgs {Dataset = dataset, Account = account});
            }
        }

        public void AddAppointment(Account account, EventDataset dataset)
        {
            var calendarAccount = ((IApplication)application).GetAccount<ICalendarAccount>(account);
            if (calendarAccount != null && dataset != null && dataset.Any())
            {
                // AppointmentCreated fires only when CreateEvent reports success; a false return
                // leaves subscribers unnotified.
                if (calendarAccount.Events.CreateEvent(dataset, true))
                {
                    AppointmentCreated?.Invoke(this, new AppointmentCreatedEventArgs {Account = account, Dataset = dataset});
                }
            }
        }

        public void UpdateAppointment(Account account, EventDataset dataset, SendEmailOptions sendEmailOptions)
        {
            var calendarAccount = ((IApplication)application).GetAccount<ICalendarAccount>(account);
            if (calendarAccount != null && dataset != null && dataset.Any())
            {
                // As with creation, AppointmentUpdated fires only if UpdateEvents returns true.
                if (calendarAccount.Events.UpdateEvents(dataset, sendEmailOptions))
                {
                    AppointmentUpdated?.Invoke(this, new AppointmentUpdatedEventArgs {Account = account, Dataset = dataset});
                }
            }
        }
    }
}
