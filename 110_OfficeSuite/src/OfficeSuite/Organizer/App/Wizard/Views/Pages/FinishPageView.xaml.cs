using System.Windows.Controls;
using MiraLor.Controls.Dialogs.TrackingWaitingDialog;
using OfficeSuite.Organizer.App.Interfaces;
using OfficeSuite.Organizer.App.Wizard.ViewModels.Pages;
using OfficeSuite.Organizer.Common.Exceptions;
using OfficeSuite.Organizer.Wpf.Views.ViewManager;
using OfficeSuite.Organizer.App.Wizard.Controls;

namespace OfficeSuite.Organizer.App.Wizard.Views.Pages
{
    public partial class FinishPageView : UserControl
    {
        #region Constructors

        /// <summary>
        /// Final wizard page view. It does nothing beyond loading its XAML.
        /// </summary>
        public FinishPageView()
        {
            InitializeComponent();
        }

        #endregion
    }
}
