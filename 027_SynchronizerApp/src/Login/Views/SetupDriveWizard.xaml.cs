using MiraLor.Controls.Dialogs;
using System.Windows;

namespace SynchronizerApp.Login.Views
{
    /// <summary>
    /// Interaction logic for SetupDriveWizard.xaml
    /// </summary>
    public partial class SetupDriveWizard
    {
        /// <summary>
        /// The layout is fixed in XAML; this constructor only loads it.
        /// </summary>
        public SetupDriveWizard()
        {
            InitializeComponent();
        }
    }
}
