/*
 * Code-behind for the account setup wizard window: it shrinks the window to fit the screen work
 * area when its XAML height is too tall, and it cleans up the wizard view's view model when the
 * window closes.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using GalaSoft.MvvmLight;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.App.Views.AccountSetup;
using OfficeSuite.Organizer.App.Views.AccountSetup.ViewModels;
using OfficeSuite.Organizer.Wpf.Controls;
using OfficeSuite.Organizer.Wpf.Windows;

namespace OfficeSuite.Organizer.App.Windows
{
    [TemplatePart(Name = "PART_TitleBarPresenter", Type = typeof(ContentPresenter))]
    public partial class AccountWizardWindow : WizardWindowBase
    {
        public AccountWizardWindow()
        {
            InitializeComponent();
            Closed += AccountWizardWindow_Closed;
            // For example, a 900-high window on an 860-high work area is moved to the top and cut
            // to 860.
            if (Height > SystemParameters.WorkArea.Height)
            {
                Top = 0;
                Height = SystemParameters.WorkArea.Height;
            }
        }

        private void AccountWizardWindow_Closed(object sender, EventArgs e)
        {
            (AccountWizardView.DataContext as ICleanup)?.Cleanup();
        }

        public ILogger Logger { get; set; }
    }
}
