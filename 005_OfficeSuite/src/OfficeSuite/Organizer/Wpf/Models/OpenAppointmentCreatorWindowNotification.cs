/*
 * A Prism notification that asks for the appointment creator window, with optional start, end and
 * folder values plus the account.
 */
using System;

namespace OfficeSuite.Organizer.Wpf.Models
{
    public class OpenAppointmentCreatorWindowNotification : Prism.Interactivity.InteractionRequest.Notification
    {
        public DateTime? StartDate { get; set; }

        public DateTime? EndDate { get; set; }

        public int? FolderId { get; set; }

        public Storage.Entities.Account Account { get; set; }
    }
}
