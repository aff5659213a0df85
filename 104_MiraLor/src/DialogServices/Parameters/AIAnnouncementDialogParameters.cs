/*
 * Carries the text of the user trigger to a dialog shown through the dialog service, as read-only
 * parameters.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace MiraLor.DialogServices.Parameters
{
    internal class AIAnnouncementDialogParameters : IDialogParameters
    {
        public string UserTrigger { get; }

        public AIAnnouncementDialogParameters(string userTrigger)
        {
            UserTrigger = userTrigger;
        }
    }
}
