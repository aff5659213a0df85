/*
 * Declares two recipient checks, each returning whether the recipients pass and giving back a
 * notification through an out parameter.
 */
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Organizer.Wpf.ViewModels;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.Wpf.ServiceInterfaces
{
    public interface IOrganizerValidator
    {
        bool ValidateAllRecipients(IEnumerable<RecipientViewModel> recipients, out Notification notification);
        /// <summary>
        /// One check covers all recipients, the other looks for any invalid one.
        /// </summary>
        bool ValidateAnyInvalidRecipient(IEnumerable<RecipientViewModel> recipients, out Notification notification);
    }
}
