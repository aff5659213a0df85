/*
 * Reuses the inherited update options view model as it is, adding no behavior of its own.
 */
using OfficeSuite.Framework.Wpf;
using OfficeSuite.Localization;

namespace OfficeSuite.Organizer.App.ViewModels.FileMenu.Settings
{
    public class MailUpdateOptionsViewModel : MiraLor.Controls.FileMenuWindow.Settings.ViewModels.UpdateOptionsViewModel
    {
        /// <summary>
        /// The parameterless base constructor runs implicitly before this empty body.
        /// </summary>
        public MailUpdateOptionsViewModel()
        {
            
        }
    }
}
