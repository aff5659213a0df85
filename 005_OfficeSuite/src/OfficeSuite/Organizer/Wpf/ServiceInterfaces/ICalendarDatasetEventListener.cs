/*
 * Exposes one event that hands subscribers a list of calendar dataset actions, so several changes
 * can arrive in a single notification.
 */
using OfficeSuite.Calendar.Core.Messages;
using OfficeSuite.Calendar.Core.Sync.Services.Data.Options;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Models;
using OfficeSuite.Organizer.Wpf.Models.Notifications;

namespace OfficeSuite.Organizer.Wpf.ServiceInterfaces
{
    public interface ICalendarDatasetEventListener
    {
        /// <summary>
        /// Subscribers receive the whole list as the event argument.
        /// </summary>
        event EventHandler<List<CalendarEventDatasetAction>> DatasetEvent;
    }
}
