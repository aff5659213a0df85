using System.Windows.Controls;
using OfficeSuite.Organizer.Wpf.Extensions;
using OfficeSuite.Organizer.Wpf.Views.ViewManager;
using System.Windows;
using MiraLor.Controls.Dialogs.TrackingWaitingDialog;
using OfficeSuite.Organizer.App.Interfaces;
using OfficeSuite.Organizer.App.Wizard.ViewModels.Pages;
using OfficeSuite.Organizer.App.Dialogs.BrandingDialog;
using OfficeSuite.Organizer.App.Dialogs.BrandingWaitingDialog;
using OfficeSuite.Organizer.Common.Exceptions;
using OfficeSuite.Organizer.App.Wizard.Controls;

namespace OfficeSuite.Organizer.App.Wizard.Views.Pages
{
    public partial class AutomaticSetupPageView : UserControl
    {
        #region Constructors

        /// <summary>
        /// Page view for automatic account setup. Its behaviour comes from XAML and the bound view
        /// model, not code-behind.
        /// </summary>
        public AutomaticSetupPageView()
        {
            InitializeComponent();
        }
        #endregion
    }
}
