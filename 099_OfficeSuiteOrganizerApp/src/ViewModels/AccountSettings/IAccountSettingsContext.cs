/*
 * Lets account settings code raise three dialogs from a Notification and await each one's result:
 * help, accepting an invalid certificate with a checkbox, and a plain message box.
 */
#nullable enable
using QuareFen.Wpf.Dialogs;
using QuareFen.Wpf.InteractionRequest;
using OfficeSuite.Organizer.Wpf.Actions;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.App.ViewModels.AccountSettings
{
    public interface IAccountSettingsContext
    {
        Task<HelpDialogResult> RaiseHelpInteractionRequest(Notification notification);
        Task<CheckboxMessageBoxDialogResult> RaiseAcceptInvalidCertificateConfirmationRequest(Notification notification);
        Task<MessageBoxResult> RaiseNotificationDialogInteraction(Notification notification);
    }
}
