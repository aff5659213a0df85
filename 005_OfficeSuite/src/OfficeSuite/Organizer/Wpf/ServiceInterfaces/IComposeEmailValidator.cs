/*
 * Adds a subject check to the recipient checks, returning validity and handing back a notification
 * through an out parameter.
 */
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Organizer.Wpf.ViewModels;

namespace OfficeSuite.Organizer.Wpf.ServiceInterfaces
{
    public interface IComposeEmailValidator : IOrganizerValidator
    {
        bool ValidateSubject(string subject, out Notification notification);
    }
}
