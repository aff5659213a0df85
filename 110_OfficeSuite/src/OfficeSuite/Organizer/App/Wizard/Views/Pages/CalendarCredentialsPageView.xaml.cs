using System.Windows.Controls;
using MiraLor.Controls.Dialogs.TrackingWaitingDialog;
using OfficeSuite.Mail.Common.DataTransfer.Certificates;
using OfficeSuite.Organizer.App.Interfaces;
using OfficeSuite.Organizer.App.Mail.Dialogs.BrandingDialog;
using OfficeSuite.Organizer.App.Mail.Dialogs.BrandingWaitingDialog;
using OfficeSuite.Organizer.App.Wizard.ViewModels.Pages;
using OfficeSuite.Organizer.Common.Exceptions;
using OfficeSuite.Organizer.Wpf.Views.ViewManager;
using OfficeSuite.Organizer.App.Wizard.Controls;

namespace OfficeSuite.Organizer.App.Wizard.Views.Pages
{
    public partial class CalendarCredentialsPageView : UserControl
    {
        #region Constructors

        /// <summary>
        /// Page view for calendar credentials. Its behaviour lives in XAML and the bound view
        /// model, not in code-behind.
        /// </summary>
        public CalendarCredentialsPageView()
        {
            InitializeComponent();
        }
        #endregion


    }
}
