using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Dialogs;
using OfficeSuite.Organizer.Wpf.Models.Notifications;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using System.Linq;
using System.Windows;

namespace OfficeSuite.Calendar.Wpf.Actions
{
    /// <summary>
    /// Provides common component for actions based on <see cref="ManipulateEventNotification"/>.
    /// </summary>
    /// <typeparam name="TNotification">Notification type.</typeparam>
    /// <typeparam name="TResult">Result type.</typeparam>
    public abstract class ManipulateEventAction<TNotification, TResult> : EventAction<ManipulateEventData, TNotification, TResult>
        where TNotification : ManipulateEventNotification
    {
        /// <summary>
        /// application.
        /// </summary>
        public IApplication Application { get; set; }

        /// <summary>
        /// Gets or sets AppointmentDataEditorService - to modify appointment databse.
        /// </summary>
        public IAppointmentDataEditorService AppointmentDataEditorService { get; set; }
        /// <summary>
        /// Gets or sets AppointmentDataRemoverService - to delete elements from appointment database.
        /// </summary>
        public IAppointmentDataRemoverService AppointmentDataRemoverService { get; set; }
        /// <summary>
        /// Gets or sets CalendarAppointmentDialogService - to show choice dialog.
        /// </summary>
        public ICalendarAppointmentDialogService CalendarAppointmentDialogService { get; set; }
        /// <summary>
        /// Gets or sets logger.
        /// </summary>
        public ILogger Logger { get; set; }

        /// <summary>
        /// Gets dataset from specified eventData.
        /// When searching by id, fills the event data exception date from the matching event's recurrence id.
        /// </summary>
        /// <param name="eventData">Event data info.</param>
        /// <returns>EventDataset regarding given criteria.</returns>
        protected EventDataset GetDataset(ManipulateEventData eventData)
        {
            // Stays null when the account is not a calendar account or the criteria is not
            // handled.
            EventDataset result = null;
            var account = Application.GetAccount<ICalendarAccount>(eventData.Account);
            if (account != null)
            {
                switch (eventData.Criteria)
                {
                    case FindAppointmentBy.ComponentIdAndFolder:
                        // FolderId must have a value here; a null FolderId throws.
                        result = account.Events.GetEventDataset(eventData.Identifier as string, eventData.FolderId.Value);
                        break;
                    case FindAppointmentBy.ComponentId:
                        // A remote id can match several datasets; only the first is used.
                        result = account.Events.GetEventDatasets(eventData.Identifier as string).FirstOrDefault();
                        break;
                    case FindAppointmentBy.EventId:
                        // A non-ulong identifier leaves the result null.
                        if (eventData.Identifier is ulong id)
                        {
                            result = account.Events.GetEventDataset(id);
                            // Finding the requested id inside the dataset sets ExceptionDate so
                            // later lookups target that occurrence.
                            var exception = result.Events.FirstOrDefault(c => c.Id == id);
                            if (exception != null)
                            {
                                // All-day events keep the recurrence id as a UTC date with no zone
                                // shift, since shifting could move it to another day; timed ones
                                // convert to local time to match what the user sees.
                                if (result.HasRoot ? result.Root.IsAllDay : exception.IsAllDay)
                                {
                                    eventData.ExceptionDate = new System.DateTime(exception.RecurrenceId, System.DateTimeKind.Utc);
                                }
                                else
                                {
                                    eventData.ExceptionDate = new System.DateTime(exception.RecurrenceId, System.DateTimeKind.Utc).FromUtcToLocalTimeZone();
                                }
                            }
                        }
                        break;
                    default:
                        break;
                }
            }

            return result;
        }

        /// <summary>
        /// Gets folder from specified data.
        /// </summary>
        /// <param name="account">Account to use.</param>
        /// <param name="folderId">Folder id.</param>
        /// <returns>Folder found.</returns>
        protected Folder GetFolder(OfficeSuite.Organizer.Common.Data.Account account, ulong folderId)
        {
            // Returns null when the account has no calendar side or the folder is not found.
            Folder result = null;
            var calendarAccount = Application.GetAccount<ICalendarAccount>(account);
            if (calendarAccount != null)
            {
                result = calendarAccount.Folders.GetFolder(folderId);
            }
            return result;
        }
    }
}
