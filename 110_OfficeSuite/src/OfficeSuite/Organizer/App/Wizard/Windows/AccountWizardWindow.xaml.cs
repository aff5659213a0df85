/*
 * Window that hosts the account wizard. It passes closing requests to its view model when the view
 * model implements ICloseNotifiable, and re-raises wizard completion as its own WizardCompleted
 * event. It also keeps its height within the screen work area.
 */
using System.Windows.Controls;
using MiraLor.Controls.Dialogs.TrackingWaitingDialog;
using OfficeSuite.Organizer.App.Wizard.Data;
using OfficeSuite.Organizer.App.Wizard.ViewModels;
using OfficeSuite.Organizer.Wpf.EventArguments;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OfficeSuite.Organizer.Wpf.Windows;
using System;
using System.Windows;
using OfficeSuite.Organizer.App.Wizard.Controls;


namespace OfficeSuite.Organizer.App.Wizard.Windows
{
    [TemplatePart(Name = "PART_TitleBarPresenter", Type = typeof(ContentPresenter))]
    public partial class AccountWizardWindow : OfficeSuiteAsyncClosableWindow
    {
        #region Events

        public event EventHandler<WizardCompletedEventArgs> WizardCompleted;

        #endregion

        #region Properties

        /// <summary>
        /// Null when the DataContext is not an AccountWizardMainViewModel.
        /// </summary>
        public AccountWizardMainViewModel ViewModel => DataContext as AccountWizardMainViewModel;

        #endregion

        #region Constructors

        public AccountWizardWindow()
        {
            InitializeComponent();

            this.WindowClosing += AccountWizardWindow_Closing;

            // Example: a window 900 high on a work area 800 high is moved to the top and shrunk to
            // 800.
            if (Height > SystemParameters.WorkArea.Height)
            {
                Top = 0;
                Height = SystemParameters.WorkArea.Height;
            }
        }

        #endregion

        #region Handlers

        void AccountWizardWindow_Closing(object sender, WindowClosingEventArgs e)
        {
            // Closing goes on normally when the DataContext does not implement ICloseNotifiable.
            if (DataContext is ICloseNotifiable closeNotifiable)
            {
                closeNotifiable.OnClosing(e);
            }
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Public so it can be subscribed to a completion source. The window replaces the sender
        /// with itself before raising WizardCompleted.
        /// </summary>
        public void OnWizardCompleted(object sender, WizardCompletedEventArgs e)
        {
            WizardCompleted?.Invoke(this, e);
        }

        #endregion
    }
}
