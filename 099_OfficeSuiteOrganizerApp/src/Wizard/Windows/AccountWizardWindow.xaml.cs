using System;
using System.Windows;
using System.Windows.Baml2006;
using System.Windows.Controls;
using System.Windows.Markup;
using QuareFen.Wpf.Windows;
using OfficeSuite.Organizer.App.Wizard.Data;
using OfficeSuite.Organizer.App.Wizard.ViewModels;

namespace OfficeSuite.Organizer.App.Wizard.Windows;

/// <summary>
/// Interaction logic for AccountWizardWindow.xaml
/// </summary>
[TemplatePart(Name = "PART_TitleBarPresenter", Type = typeof(ContentPresenter))]
public partial class AccountWizardWindow : OfficeSuiteWindow
{
    /// <summary>
    /// Tall windows are clamped to the screen work area and moved to the top so the whole wizard
    /// stays visible.
    /// </summary>
    public AccountWizardWindow()
    {
        InitializeComponent();

        if (Height > SystemParameters.WorkArea.Height)
        {
            Top = 0;
            Height = SystemParameters.WorkArea.Height;
        }
    }

    public AccountWizardMainViewModel ViewModel => DataContext as AccountWizardMainViewModel;

    /// <summary>
    /// Passes completion from the wizard view on to the window's own subscribers, with this window
    /// as sender.
    /// </summary>
    public void OnWizardCompleted(object sender, WizardCompletedEventArgs e)
    {
        WizardCompleted?.Invoke(this, e);
    }

    public event EventHandler<WizardCompletedEventArgs> WizardCompleted;
}
