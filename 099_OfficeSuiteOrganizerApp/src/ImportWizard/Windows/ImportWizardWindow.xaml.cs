/*
 * Hosts one import wizard view model and turns its requests into window actions: a close request
 * closes the window, and the current page's error, duplicates and folder-name requests show
 * dialogs over it. Dialog triggers are created once and re-pointed at the current page each time
 * CurrentWizardPage changes. Closing is forwarded to the view model, and a bubbling page-loaded
 * event from each page view refreshes default-button handling.
 */
using System;
using CommonServiceLocator;
using System.Windows;
using System.Windows.Controls;
using QuareFen.Wpf.Behaviors;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.App.ImportWizard.Data;
using OfficeSuite.Organizer.App.ImportWizard.ViewModels;
using OfficeSuite.Organizer.App.ImportWizard.ViewModels.Pages;
using OfficeSuite.Organizer.App.ImportWizard.Views.Events;
using OfficeSuite.Organizer.Wpf.Actions;
using OfficeSuite.Organizer.Wpf.EventArguments;
using OfficeSuite.Organizer.Wpf.Interfaces;
using OfficeSuite.Organizer.Wpf.Windows;

namespace OfficeSuite.Organizer.App.ImportWizard.Windows;

/// <summary>
/// Interaction logic for ImportWizardWindow.xaml
/// </summary>
[TemplatePart(Name = "PART_TitleBarPresenter", Type = typeof(ContentPresenter))]
public partial class ImportWizardWindow
{
    private readonly ILogger logger;
    private bool isClosed;

    public ImportWizardWindow(ILogger logger)
    {
        InitializeComponent();
        this.logger = logger;

        // One import wizard (its own scope) a window, as the account wizard's; the window closes when it asks to.
        // The close waits for the wizard to copy out its results, which the windows manager reads once it has closed.
        DataContext = ServiceLocator.Current.GetInstance<Func<ImportWizardMainViewModel>>()();
        ViewModel.CloseInteraction.Raised += (sender, args) =>
        {
            // Completing the callback first lets the view model's awaited close request finish;
            // Close itself is queued on the dispatcher so it runs after the current work rather
            // than inside the raise.
            args.Callback(null);
            Dispatcher.BeginInvoke(new Action(Close));
        };
        WindowClosing += ImportWizardWindow_Closing;
        Loaded += ImportWizardWindow_Loaded;

        // The current page's requests show their dialogs over this window: an import error in a message box, the
        // duplicates warning as a Yes/No question and a new calendar's name in the folder name dialog.
        var errorTrigger = CreateTrigger(new ShowSimpleMessageBoxDialogAction { MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton.OK });
        var duplicatesTrigger = CreateTrigger(new ShowSimpleMessageBoxDialogAction { MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton.YesNo });
        var folderNameTrigger = CreateTrigger(new ShowDialogAction<OfficeSuite.Calendar.Wpf.Windows.FolderNameChooserDialog, object>());
        void FollowCurrentPage()
        {
            var page = ViewModel.CurrentWizardPage;
            // Any page without such a request sets the source to null, so no dialog stays wired to
            // a page that is no longer shown.
            errorTrigger.SourceObject = page switch
            {
                ChooseImportSourcePage source => source.ImportErrorInteraction,
                SelectCalendarPage calendar => calendar.ImportErrorInteraction,
                SelectAddressBookPage addressBook => addressBook.ImportErrorInteraction,
                SelectTargetFolderForPstImportPage pst => pst.ImportErrorInteraction,
                _ => null,
            };
            duplicatesTrigger.SourceObject = page switch
            {
                SelectCalendarPage calendar => calendar.ImportDuplicatesWarningInteraction,
                SelectAddressBookPage addressBook => addressBook.ImportDuplicatesWarningInteraction,
                _ => null,
            };
            folderNameTrigger.SourceObject = (page as SelectCalendarPage)?.FolderNameChooserInteraction;
        }

        ViewModel.PropertyChanged += (sender, args) =>
        {
            if (args.PropertyName == nameof(ImportWizardMainViewModel.CurrentWizardPage))
            {
                FollowCurrentPage();
            }
        };
        // Called once directly, since a page may already be current before the handler above was
        // attached.
        FollowCurrentPage();

        // A window taller than the work area is moved to the top and shrunk to fit; for example,
        // 900 units against an 860-unit work area gives Top 0 and Height 860.
        if (Height > SystemParameters.WorkArea.Height)
        {
            Top = 0;
            Height = SystemParameters.WorkArea.Height;
        }

        AddHandler(ImportWizardPageViewEvents.ImportWizardPageViewLoadedEvent, new RoutedEventHandler(OnImportWizardPageViewLoaded));
    }

    /// <summary>
    /// Attaches the action to this window and wraps it in a trigger listening for the Raised event
    /// of whatever SourceObject is assigned later.
    /// </summary>
    private Microsoft.Xaml.Behaviors.EventTrigger CreateTrigger(Microsoft.Xaml.Behaviors.TriggerAction action)
    {
        action.Attach(this);
        var trigger = new Microsoft.Xaml.Behaviors.EventTrigger("Raised");
        trigger.Actions.Add(action);
        return trigger;
    }

    private void OnImportWizardPageViewLoaded(object sender, RoutedEventArgs e)
    {
        // Only a behavior that is already enabled is restarted; where it is off, it stays off.
        if (DefaultButtonBehavior.GetIsEnabled(this))
        {
            // Restart behavior to update IsDefault of found Buttons
            DefaultButtonBehavior.SetIsEnabled(this, false);
            DefaultButtonBehavior.SetIsEnabled(this, true);
        }
    }

    private void ImportWizardWindow_Loaded(object sender, RoutedEventArgs e)
    {

    }

    protected override void OnClosed(EventArgs e)
    {
        base.OnClosed(e);
        isClosed = true;
    }

    /// <summary>
    /// Null if DataContext holds anything other than this view model.
    /// </summary>
    public ImportWizardMainViewModel ViewModel => DataContext as ImportWizardMainViewModel;

    private void ImportWizardWindow_Closing(object sender, WindowClosingEventArgs e)
    {
        // Lets the view model clear its page cache, notify the current page and decide whether to
        // report completion.
        if (DataContext is ICloseNotifiable closeNotifiable)
        {
            closeNotifiable.OnClosing(e);
        }
    }

    public event EventHandler<ImportWizardCompletedEventArgs> WizardCompleted;

    /// <summary>
    /// Re-raises an incoming completion with this window as the sender.
    /// </summary>
    public void OnWizardCompleted(object sender, ImportWizardCompletedEventArgs e)
    {
        WizardCompleted?.Invoke(this, e);
    }
}
