using OfficeSuite.Organizer.Wpf.ViewModels;
using System.Windows;

namespace OfficeSuite.Organizer.Wpf.Windows
{
    public partial class ChangeGmailLoginWindow
    {
        /// <summary>
        /// Only builds the dialog from its markup; it has no code-behind logic.
        /// </summary>
        public ChangeGmailLoginWindow()
        {
            InitializeComponent();
        }
    }
}
