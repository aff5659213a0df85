/*
 * A mail-specific type for the update-options settings entry that adds nothing beyond a
 * parameterless constructor.
 */
using MiraLor.Controls.Dialogs;
using MiraLor.Controls.FileMenuWindow.Settings.ViewModels;
using MiraLor.Utils.Updates;
using OfficeSuite.Organizer.Wpf.ServiceInterfaces;
using Prism.Events;

namespace OfficeSuite.Organizer.App.ViewModels.FileMenu.Settings
{
    public class MailUpdateOptionsViewModel : UpdateOptionsViewModel
    {
        public MailUpdateOptionsViewModel()
        {
        }
    }
}
