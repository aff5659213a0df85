/*
 * Defines the three outcomes a delete-event flow can report: canceled, deleted, or ignored.
 */
using OfficeSuite.Calendar.Core.Sync.Services.Data.Options;
using OfficeSuite.Calendar.Storage.Data;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using OfficeSuite.Organizer.Wpf.Models.Notifications.Events.Data;
using System.Windows;

namespace OfficeSuite.Organizer.Wpf.Models.Notifications.Events.Data
{
    public enum DeleteEventResult
    {
        Canceled,
        Deleted,
        /// <summary>
        /// Ignore is its own outcome, apart from Canceled, so callers can handle the two
        /// differently.
        /// </summary>
        Ignore,
    }
}
