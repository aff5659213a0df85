/*
 * Hosts the account wizard in a window. The constructor fits the window to the work area and takes
 * a fresh main view model from the service locator as DataContext. It wires the view model's close
 * interaction to a window-closing action and routes every Closing event through the view model's
 * confirmation, run without waiting. Wizard completion is re-raised as the window's own
 * WizardCompleted event. Each page that becomes current gets its error and certificate dialogs
 * attached once, tracked in attachedPages.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Baml2006;
using System.Windows.Controls;
using System.Windows.Markup;
using CommonServiceLocator;
using Microsoft.Xaml.Behaviors;
using QuareFen;
using QuareFen.Wpf.Windows;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.App.Wizard.Actions;
using OfficeSuite.Organizer.App.Wizard.Data;
using OfficeSuite.Organizer.App.Wizard.ViewModels;
using OfficeSuite.Organizer.App.Wizard.ViewModels.Pages;
using OfficeSuite.Organizer.App.Wizard.ViewModels.Pages.Base;
using OfficeSuite.Organizer.Wpf.Actions;

namespace OfficeSuite.Organizer.App.Wizard.Windows;

/// <summary>
/// Interaction logic for AccountWizardWindow.xaml
/// </summary>
[TemplatePart(Name = "PART_TitleBarPresenter", Type = typeof(ContentPresenter))]
public partial class AccountWizardWindow : OfficeSuiteWindow
{
    public AccountWizardWindow()
    {
        InitializeComponent();

        // Keeps a window taller than the work area on screen. A 900-pixel window with an 860-pixel
        // work area becomes 860 tall at the top edge.
        if (Height > SystemParameters.WorkArea.Height)
        {
            Top = 0;
            Height = SystemParameters.WorkArea.Height;
        }

        // One wizard (its own scope) a window: its completion, its close requests and its pages' dialogs come here.
        DataContext = ServiceLocator.Current.GetInstance<Func<AccountWizardMainViewModel>>()();
        ViewModel.WizardCompleted += OnWizardCompleted;
        var closeWindowAction = new global::OfficeSuite.Organizer.Wpf.ViewModels.AccountMigration.CloseWindowAction();
        closeWindowAction.Attach(this);
        var closeTrigger = new Microsoft.Xaml.Behaviors.EventTrigger("Raised") { SourceObject = ViewModel.CloseInteraction };
        closeTrigger.Actions.Add(closeWindowAction);
        Microsoft.Xaml.Behaviors.Interaction.GetTriggers(this).Add(closeTrigger);
        // Every close, the user's or the wizard's own, goes through the view model's confirmation.
        Closing += (sender, args) => ViewModel.ConfirmCloseDelegate().Forget(ErrorHandler.DoNothing);
        // Attaches dialogs whenever the view model reports a new current page.
        ViewModel.PropertyChanged += (sender, args) =>
        {
            if (args.PropertyName == nameof(AccountWizardMainViewModel.CurrentWizardPage))
            {
                AttachPageInteractions(ViewModel.CurrentWizardPage as AccountPageViewModel);
            }
        };
        // The page already current at construction raises no change notification, so it is
        // attached here directly.
        AttachPageInteractions(ViewModel.CurrentWizardPage as AccountPageViewModel);
    }

    /// <summary>
    /// Identity set of pages already wired. It keeps a page that becomes current again from getting
    /// duplicate triggers and dialogs.
    /// </summary>
    private readonly HashSet<AccountPageViewModel> attachedPages = new();
    /// <summary>
    /// Holds the triggers that AttachInteraction returns.
    /// </summary>
    private readonly List<Microsoft.Xaml.Behaviors.EventTrigger> pageTriggers = new();

    /// <summary>
    /// Shows a page's error and confirmation requests as the wizard's dialogs over this window, once for each page.
    /// </summary>
    private void AttachPageInteractions(AccountPageViewModel page)
    {
        // Null means the current page is not an AccountPageViewModel. A false result from Add
        // means this page is already wired.
        if (page == null || !attachedPages.Add(page))
        {
            return;
        }

        pageTriggers.Add(this.AttachInteraction(page.AutoConfigurationConnectionErrorInteraction, new ShowManualSetupRetryDialogAction { Title = OfficeStrings.OSM_CannotConnectToServerCaption }));
        pageTriggers.Add(this.AttachInteraction(page.ConnectionErrorInteraction, new ShowHelpAction { Title = OfficeStrings.OSM_CannotConnectToServerCaption }));
        pageTriggers.Add(this.AttachInteraction(page.AuthenticationErrorInteraction, new ShowSimpleMessageBoxDialogAction { Title = OfficeStrings.OSM_CannotAuthenticateToServerCaption }));
        pageTriggers.Add(this.AttachInteraction(page.UnsupportedServerErrorInteraction, new ShowSimpleMessageBoxDialogAction()));
        // The page trusts the certificate on Yes.
        pageTriggers.Add(this.AttachInteraction(page.ConfirmationCertificateInteraction, new ShowCheckBoxMessageBoxDialogAction { MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton.YesNo }));
        // OAuth pages can ask for the window to come forward. The callback gets null so the page
        // can go on, and this handler is not tracked in pageTriggers.
        if (page is OAuthSetupPage oAuthPage)
        {
            oAuthPage.ActivateInteraction.Raised += (sender, args) =>
            {
                Activate();
                args.Callback(null);
            };
        }
    }

    /// <summary>
    /// Null if DataContext is ever set to anything other than the wizard's main view model.
    /// </summary>
    public AccountWizardMainViewModel ViewModel => DataContext as AccountWizardMainViewModel;

    /// <summary>
    /// Re-raises the view model's completion with this window as sender and the same event args.
    /// </summary>
    public void OnWizardCompleted(object sender, WizardCompletedEventArgs e)
    {
        WizardCompleted?.Invoke(this, e);
    }

    public event EventHandler<WizardCompletedEventArgs> WizardCompleted;
}
