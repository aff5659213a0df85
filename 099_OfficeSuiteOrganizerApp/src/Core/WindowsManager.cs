/*
 * Creates, tracks and tears down the organizer's top-level windows: the main window, the account
 * and import wizards, the mail viewer and the compose, appointment, address book, contact and
 * group windows. ShowStartWindow opens the main window if any user account exists and the account
 * wizard otherwise; ShowMainWindow builds the main window once and reuses it after that. Windows
 * made by the Create methods are recorded in asyncClosables or childWindows, and
 * MainWindow_Closing uses those lists to cancel the first close, wait for every tracked window and
 * then close again. Each wizard is held in a single field, so only one instance exists; its close
 * handler clears the field, refocuses the main window and may switch the main layout.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reactive;
using System.Threading.Tasks;
using System.Windows;
using Microsoft.Windows.AppLifecycle;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Diagnostics;
using QuareFen.Logging;
using QuareFen.Windows.ApplicationRestart;
using QuareFen.Windows.SessionManagement;
using OfficeSuite.Calendar.Wpf.WindowServices;
using OfficeSuite.Calendar.Wpf.Windows.Appointments;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.Messages;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Mail.Wpf.Windows;
using OfficeSuite.Mail.Wpf.Windows.Services;
using OfficeSuite.Organizer.App.ImportWizard.Windows;
using OfficeSuite.Organizer.App.ViewModels;
using OfficeSuite.Organizer.App.Windows;
using OfficeSuite.Organizer.App.Windows.Services;
using OfficeSuite.Organizer.App.Wizard.Data;
using OfficeSuite.Organizer.App.Wizard.ViewModels;
using OfficeSuite.Organizer.App.Wizard.Windows;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Behaviors;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Events;
using OfficeSuite.Organizer.Wpf.Windows;
using MiraLor.ApplicationRestart.Exceptions;
using MiraLor.SessionManagement;
using OfficeSuite.Contacts.Wpf.WindowServices;
using OfficeSuite.Contacts.Wpf.Windows;
using OfficeSuite.Framework;
using OfficeSuite.Organizer;
using ILogger = OfficeSuite.Framework.ILogger;
using IDispatcher = OfficeSuite.Organizer.Common.Interfaces.IDispatcher;

namespace OfficeSuite.Organizer.App.Core
{
    /// <summary>
    /// Every window-creating interface is implemented by this one object, so each window it hands
    /// out can be registered for shutdown tracking in the same place.
    /// </summary>
    public class WindowsManager : IWindowsManager, IComposeWindowFactory, IAppointmentEditorWindowFactory, IContactWindowFactory, IAccountWizardWindowFactory, IImportWizardWindowFactory
    {
        /// <summary>
        /// Non-null only while an account wizard exists; WhenClosedAsync clears it. ShowMainWindow
        /// and ActivateActiveWindow check it to decide whether the main window or the wizard gets
        /// focus.
        /// </summary>
        private AccountWizardWindow accountWizardWindow;
        /// <summary>
        /// Non-null only while an import wizard exists; ImportWizardWindow_Closed clears it.
        /// </summary>
        private ImportWizardWindow importWizardWindow;

        private readonly ILogger logger;
        private readonly IApplication application;
        private readonly ICommandLineArgumentsHandlerFascade argumentsHandlerFascade;
        private readonly IDispatcher dispatcher;
        private readonly IGlobalSettings settings;
        /// <summary>
        /// OpenMailViewer pushes a notification here after it opens a message.
        /// </summary>
        private readonly IObserver<UnseenMessagesMarkedAsSeen> unseenMessagesMarkedAsSeenObserver;
        private readonly IOrganizerAnalytics analytics;
        private readonly ILayoutSettings layoutSettings;
        private readonly IComposeWindowService composeWindowService;
        private readonly IMailViewerWindowService mailViewerWindowService;
        private readonly IMailMessageSummaryViewModelFactory mailMessageSummaryViewModelFactory;
        /// <summary>
        /// Turns a message summary view model into the full message view model that the mail viewer
        /// shows.
        /// </summary>
        private readonly Func<MailMessageSummaryViewModel, MailMessageViewModel> mailMessageViewModelFactory;
        private readonly Func<AppointmentEditorWindow> appointmentEditorWindowFactory;
        private readonly Func<AppointmentCreatorWindow> appointmentCreatorWindowFactory;
        private readonly Func<AppointmentViewerWindow> appointmentViewerWindowFactory;
        private readonly Func<MailCompositionContext, MailComposerWindow> mailComposerWindowFactory;
        /// <summary>
        /// Lazy, so the application view model is only resolved when a finished import needs to
        /// open a folder.
        /// </summary>
        private readonly Lazy<ApplicationViewModel> applicationViewModelLazy;
        private readonly IPerformanceLogger perfLogger;
        private readonly IApplicationRestartRegister applicationRestartRegister;
        private readonly ISessionEndTracker sessionEndTracker;
        private readonly IActivatedEventArgsHandler activatedEventArgsHandler;
        private readonly ISessionEndManager sessionEndManager;
        /// <summary>
        /// Holds the windows that close asynchronously: compose, appointment, address book,
        /// contact, group and import wizard. Each Create method adds its window, and
        /// AsyncWindow_Closing removes it once a close goes ahead. MainWindow_Closing calls
        /// CloseAsync on every entry, and the end-session handler looks here for compose windows.
        /// </summary>
        private readonly List<IAsyncClosable> asyncClosables = new();

        /// <summary>
        /// Holds windows whose closing the main window waits for but does not start; only the
        /// account wizard is added, and WhenClosedAsync removes it.
        /// </summary>
        private readonly List<Window> childWindows = new();

        /// <summary>
        /// Only stores its dependencies; no window is created and no event is subscribed until
        /// ShowStartWindow or ShowMainWindow runs.
        /// </summary>
        public WindowsManager(
            ILogger logger,
            IApplication application,
            ICommandLineArgumentsHandlerFascade argumentsHandlerFascade,
            IMailMessageSummaryViewModelFactory mailMessageSummaryViewModelFactory,
            Func<MailMessageSummaryViewModel, MailMessageViewModel> mailMessageViewModelFactory,
            IComposeWindowService composeWindowService,
            IMailViewerWindowService mailViewerWindowService,
            IDispatcher dispatcher,
            IGlobalSettings settings,
            IObserver<UnseenMessagesMarkedAsSeen> unseenMessagesMarkedAsSeenObserver,
            IOrganizerAnalytics analytics,
            ILayoutSettings layoutSettings,
            Func<AppointmentEditorWindow> appointmentEditorWindowFactory,
            Func<AppointmentCreatorWindow> appointmentCreatorWindowFactory,
            Func<AppointmentViewerWindow> appointmentViewerWindowFactory,
            Func<MailCompositionContext, MailComposerWindow> mailComposerWindowFactory,
            Lazy<ApplicationViewModel> applicationViewModelLazy,
            IPerformanceLogger perfLogger,
            IApplicationRestartRegister applicationRestartRegister,
            ISessionEndTracker sessionEndTracker,
            IActivatedEventArgsHandler activatedEventArgsHandler,
            ISessionEndManager sessionEndManager)
        {
            this.logger = logger;
            this.application = application;
            this.argumentsHandlerFascade = argumentsHandlerFascade;
            this.dispatcher = dispatcher;
            this.settings = settings;
            this.unseenMessagesMarkedAsSeenObserver = unseenMessagesMarkedAsSeenObserver;
            this.analytics = analytics;
            this.layoutSettings = layoutSettings;
            this.mailViewerWindowService = mailViewerWindowService;
            this.mailMessageSummaryViewModelFactory = mailMessageSummaryViewModelFactory;
            this.mailMessageViewModelFactory = mailMessageViewModelFactory;
            this.composeWindowService = composeWindowService;
            this.appointmentEditorWindowFactory = appointmentEditorWindowFactory;
            this.appointmentCreatorWindowFactory = appointmentCreatorWindowFactory;
            this.appointmentViewerWindowFactory = appointmentViewerWindowFactory;
            this.mailComposerWindowFactory = mailComposerWindowFactory;
            this.applicationViewModelLazy = applicationViewModelLazy;
            this.perfLogger = perfLogger;
            this.applicationRestartRegister = applicationRestartRegister;
            this.sessionEndTracker = sessionEndTracker;
            this.activatedEventArgsHandler = activatedEventArgsHandler;
            this.sessionEndManager = sessionEndManager;
        }

        /// <summary>
        /// Null until the first ShowMainWindow call. A wizard created before then is given a null
        /// owner.
        /// </summary>
        public MainWindow MainWindow { get; set; }

        /// <summary>
        /// Exposes the same main window to IWindowsManager callers as a plain Window.
        /// </summary>
        Window IWindowsManager.MainWindow => MainWindow;

        /// <summary>
        /// Does nothing if the account is not found. Otherwise it builds a view model for the
        /// summary, shows the viewer owned by the main window and then marks the message read.
        /// </summary>
        public void OpenMailViewer(int accountId, ulong messageId)
        {
            var account = application.GetAccount<IMailAccount>(accountId);

            if (account != null)
            {
                var messageSummary = account.MailMessages.GetMessageSummary(messageId);

                if (messageSummary != null)
                {
                    // The factory works on collections, so a one-element array is passed in and
                    // First takes its single view model.
                    var summaryViewModel = mailMessageSummaryViewModelFactory.Create(FolderOptions.ShowSenders, [messageSummary]).First();

                    var messageViewModel = mailMessageViewModelFactory(summaryViewModel);

                    var context = new MailViewContext()
                    {
                        SourceAccount = account?.Account,
                        MailMessage = messageViewModel
                    };

                    var arg = new MailViewerWindowContext()
                    {
                        Application = application as IMailApplication,
                        SourceFileInfo = null
                    };

                    mailViewerWindowService.ShowMailViewerWindow(context, arg, MainWindow);

                    // The read state is set on the view model first, then ModifyFlags sets the
                    // Seen flag for the account. Both run after ShowMailViewerWindow returns.
                    messageViewModel.Unread = false;

                    account.ModifyFlags(
                        [messageViewModel],
                        MailMessageFlags.Seen,
                        FlagOperation.Set);
                }

                // The (int) cast of the ulong message id keeps only the low 32 bits in the default
                // unchecked context.
                unseenMessagesMarkedAsSeenObserver.OnNext(new UnseenMessagesMarkedAsSeen()
                {
                    AccountMessages = [new AccountItem(account.Account, (int)messageId)],
                });
            }
        }

        /// <summary>
        /// During the first ShowMainWindow call, MainWindowCreating, MainWindowCreated and
        /// MainWindowShown are raised in that order; MainWindowLoaded follows WPF's Loaded event.
        /// StartWindowShown is raised after ShowStartWindow has picked a window.
        /// </summary>
        public event EventHandler<EventArgs> StartWindowShown;
        /// <summary>
        /// Raised from the wizard's WizardCompleted event through AccountWizard_Completed.
        /// </summary>
        public event EventHandler<AccountWizardWindowClosedEventArgs> AccountWizardWindowClosed;
        public event EventHandler<EventArgs> MainWindowCreating;
        public event EventHandler<WindowEventArgs> MainWindowCreated;
        public event EventHandler<WindowEventArgs> MainWindowLoaded;
        public event EventHandler<WindowEventArgs> MainWindowShown;

        /// <summary>
        /// If there are no accounts the account wizard is shown, and the main window is not created
        /// yet. Dispatcher.Invoke blocks until ShowMainWindow has finished on the UI thread, so
        /// StartWindowShown fires only after the main window is up.
        /// </summary>
        public void ShowStartWindow(IAccount mailAccount, string[] commandLineArgs)
        {
            int accountCount = application.UserAccounts.Count();

            if (accountCount > 0)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    ShowMainWindow(mailAccount, commandLineArgs);
                });
            }
            else
            {
                ShowAccountWizardWindow();
            }

            StartWindowShown?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The first call creates the window and hooks its events. Later calls reinitialize and
        /// reshow the same instance, so the handlers in that branch are never attached twice.
        /// </summary>
        public void ShowMainWindow(IAccount mailAccount, string[] commandLineArgs)
        {
            AppStartupInfo.RecordCheckpoint("ShowMainWindow invoked");

            if (MainWindow == null)
            {
                // Loaded before the window is constructed, so the new main window can read the
                // stored layout.
                layoutSettings.Load();

                MainWindowCreating?.Invoke(this, EventArgs.Empty);

                MainWindow = new MainWindow();
                MainWindowCreated?.Invoke(this, new WindowEventArgs { Window = MainWindow });
                MainWindow.Loaded += MainWindow_Loaded;
                MainWindow.Closing += MainWindow_Closing;

                MainWindow.Show();

                // A wizard opened at startup got a null owner in CreateAccountWizardWindow; it
                // gets the main window as owner here.
                if (accountWizardWindow != null)
                {
                    accountWizardWindow.Owner = MainWindow;
                }

                // Subscribed once, together with the new main window. The app is registered for
                // restart only on a critical session end while at least one MailComposerWindow is
                // still tracked; other tracked windows do not trigger it.
                sessionEndTracker.EndSessionMessageReceived += (s, e) =>
                {
                    if (e.SessionEnding &&
                        e.EndSessionFlags.HasFlag(EndSessionFlags.ENDSESSION_CRITICAL) &&
                        asyncClosables.Where(x => x is MailComposerWindow).Any())
                    {
                        applicationRestartRegister.Register();
                        logger.LogInfo("Registered application for restart.");
                    }
                };
            }
            else
            {
                // Reuse path for a main window that was hidden earlier, for example by
                // HideMainWindow.
                MainWindow.Reinitialize();
                MainWindow.Show();
            }

            AppStartupInfo.RecordCheckpoint("MainWindow.Show showed");

            logger.LogInfo($"Application startup time: {ProcessStartupInfo.TimeSinceProcessStart.TotalMilliseconds}ms");

            // Started without awaiting; Forget receives the logger for the task's outcome.
            perfLogger.LogStartupCheckpointsAsync().Forget(logger);

            // While an account wizard exists, it keeps focus instead of the main window.
            if (accountWizardWindow == null)
            {
                ActivateAndFocusWindow(MainWindow);
            }

            // Also subscribed on every ShowMainWindow call, including the Reinitialize path; the
            // handler is removed first, so repeated calls keep a single Activated handler.
            var currentInstance = AppInstance.GetCurrent();
            currentInstance.Activated -= CurrentInstance_Activated;
            currentInstance.Activated += CurrentInstance_Activated;

            // Queued and not awaited. Command-line arguments are handled before the activation
            // arguments in the same callback, because the activation handler is awaited only after
            // HandleArguments returns.
            dispatcher.InvokeAsync(async () =>
            {
                argumentsHandlerFascade.HandleArguments(mailAccount, commandLineArgs);

                var args = currentInstance.GetActivatedEventArgs();
                await activatedEventArgsHandler.Handle(args);
            });

            // Queued separately, so compose windows are restored with the main window as their
            // owner.
            dispatcher.InvokeAsync(() =>
            {
                composeWindowService.RestoreCompose(MainWindow);
            });

            MainWindowShown?.Invoke(this, new WindowEventArgs { Window = MainWindow });
        }

        /// <summary>
        /// async void because it is an event handler; an exception from Handle goes to the
        /// synchronization context rather than to the code that raised the event.
        /// </summary>
        private async void CurrentInstance_Activated(object sender, AppActivationArguments e)
        {
            await activatedEventArgsHandler.Handle(e);
        }

        /// <summary>
        /// Order of priority: a visible account wizard gets focus; otherwise non-empty arguments
        /// are handled and no window is focused; otherwise the main window is focused. A wizard
        /// that exists but is hidden falls through to the later branches.
        /// </summary>
        public void ActivateActiveWindow(IAccount mailAccount, string[] commandLineArgs)
        {
            if (accountWizardWindow != null &&
                accountWizardWindow.IsVisible)
            {
                ActivateAndFocusWindow(accountWizardWindow);
            }
            else if (commandLineArgs != null &&
                commandLineArgs.Length > 0)
            {
                argumentsHandlerFascade.HandleArguments(mailAccount, commandLineArgs);
            }
            else
            {
                ActivateAndFocusWindow(MainWindow);
            }
        }

        /// <summary>
        /// Returns at once; the closing runs in the background through CloseComposeWindowsAsync.
        /// </summary>
        public void CloseComposeWindows()
        {
            CloseComposeWindowsAsync().Forget(logger);
        }

        /// <summary>
        /// Closes every open application window that implements IAsyncClosable, not only the
        /// tracked ones. It passes false as the first argument, where MainWindow_Closing passes
        /// true. All closes are started before the single await, so they run concurrently; with no
        /// such windows, WhenAll completes at once.
        /// </summary>
        private async Task CloseComposeWindowsAsync()
        {
            var closables = new List<Task>();
            foreach (IAsyncClosable asyncClosable in Application.Current.Windows.OfType<IAsyncClosable>())
            {
                closables.Add(asyncClosable.CloseAsync(false, sessionEndManager.IsSessionEnding));
            }

            await Task.WhenAll(closables);
        }

        /// <summary>
        /// Setting Topmost to true and straight back to false brings the window to the front
        /// without leaving it always on top. A null window, such as MainWindow before it is
        /// created, is ignored, and a minimized window is restored to Normal.
        /// </summary>
        private void ActivateAndFocusWindow(Window window)
        {
            if (window != null)
            {
                window.Activate();
                window.Topmost = true;
                window.Topmost = false;

                if (window.WindowState == WindowState.Minimized)
                {
                    window.WindowState = WindowState.Normal;
                }
            }
        }

        /// <summary>
        /// CreateAccountWizardWindow returns the existing wizard if there is one, so this may
        /// subscribe a handler on a window that already exists.
        /// </summary>
        private void ShowAccountWizardWindow()
        {
            Log.WriteDebug("EldaNix", "ShowAccountWizardWindow start");

            Log.WriteDebug("EldaNix", "ShowAccountWizardWindow creating window");
            accountWizardWindow = CreateAccountWizardWindow();
            Log.WriteDebug("EldaNix", "ShowAccountWizardWindow window ready");

            Log.WriteDebug("EldaNix", "ShowAccountWizardWindow creating view model");
            Log.WriteDebug("EldaNix", "ShowAccountWizardWindow view model ready");

            accountWizardWindow.WizardCompleted += AccountWizard_Completed;

            ShowAccountWizardWindow(accountWizardWindow);
        }

        /// <summary>
        /// The parameter hides the field of the same name. Unlike ActivateAndFocusWindow, this does
        /// not restore a minimized window.
        /// </summary>
        private void ShowAccountWizardWindow(Window accountWizardWindow)
        {
            accountWizardWindow.Show();
            accountWizardWindow.Activate();
            accountWizardWindow.Topmost = true;
            accountWizardWindow.Topmost = false;
        }

        /// <summary>
        /// Single instance: a second call focuses the existing wizard and returns it. ShowInTaskbar
        /// keeps the wizard in the taskbar even though it has an owner. Registering it in
        /// childWindows and starting WhenClosedAsync makes the main window's closing wait for it.
        /// </summary>
        public AccountWizardWindow CreateAccountWizardWindow()
        {
            if (accountWizardWindow == null)
            {
                accountWizardWindow = new AccountWizardWindow
                {
                    Owner = MainWindow
                };
                accountWizardWindow.ShowInTaskbar = true;

                childWindows.Add(accountWizardWindow);
                WhenClosedAsync(accountWizardWindow).Forget(logger);
            }
            else
            {
                ActivateAndFocusWindow(accountWizardWindow);
            }

            return accountWizardWindow;
        }

        /// <summary>
        /// Runs once the wizard closes. GoToInbox is read before the field is cleared, so the next
        /// CreateAccountWizardWindow call builds a fresh wizard. If it is set, the main window's
        /// file menu is called with false and "Open" and the layout switches to Mail.
        /// </summary>
        private async Task WhenClosedAsync(AccountWizardWindow window)
        {
            await new WindowCloseCompletionSource(window).Task;

            childWindows.Remove(window);

            var viewModel = window.ViewModel;

            // A wizard without a view model counts as not going to the inbox.
            bool goToInbox = viewModel?.GoToInbox ?? false;

            accountWizardWindow = null;

            ActivateAndFocusWindow(MainWindow);

            if (goToInbox)
            {
                MainWindow.ShowFileMenu(false, "Open");
                layoutSettings.MainLayoutType = MainLayoutType.Mail;
            }
        }

        /// <summary>
        /// Unsubscribes from the sending wizard, then maps the result: AccountAdded true gives
        /// AccountSuccessfullyCreated, and anything else gives Cancelled.
        /// </summary>
        private void AccountWizard_Completed(object sender, WizardCompletedEventArgs e)
        {
            if (sender is AccountWizardWindow accountWizardWindow)
            {
                accountWizardWindow.WizardCompleted -= AccountWizard_Completed;
            }

            AccountWizardCompletionType closeType = e.AccountAdded ? AccountWizardCompletionType.AccountSuccessfullyCreated : AccountWizardCompletionType.Cancelled;

            AccountWizardWindowClosed?.Invoke(this, new AccountWizardWindowClosedEventArgs { WizardCompletionsType = closeType });
        }

        /// <summary>
        /// Closing an existing main window starts the cascade in MainWindow_Closing. With no main
        /// window, as at a first start, the account wizard is closed instead. Exceptions from Close
        /// are swallowed.
        /// </summary>
        public void CloseMainWindow()
        {
            try
            {
                if (MainWindow != null)
                {
                    MainWindow.Close();
                }
                else
                {
                    accountWizardWindow?.Close();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Hiding keeps the main window and its child windows alive; ShowMainWindow's reuse path
        /// shows it again.
        /// </summary>
        public void HideMainWindow()
        {
            try
            {
                if (MainWindow != null)
                {
                    MainWindow.Hide();
                }
            }
            catch (Exception)
            {
            }
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            MainWindowLoaded?.Invoke(this, new WindowEventArgs { Window = MainWindow });
        }

        /// <summary>
        /// Closes in two passes. The first pass starts closing every tracked window, cancels its
        /// own close and, when all of them have finished, closes the main window again. By the
        /// second pass the windows have removed themselves from both lists, so no tasks are found,
        /// Cancel stays false and the window closes. Example: one compose window plus the account
        /// wizard gives two tasks and Cancel true; after both close, the re-entered pass finds zero
        /// tasks.
        /// </summary>
        private async void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                // Another Closing handler has already cancelled this close, so no child window is
                // touched.
                if (e.Cancel)
                {
                    return;
                }

                var closeChildWindowTasks = new List<Task>();

                // ToArray takes a snapshot, because AsyncWindow_Closing removes entries from the
                // list while the windows close.
                foreach (var window in asyncClosables.ToArray())
                {
                    closeChildWindowTasks.Add(window.CloseAsync(true, sessionEndManager.IsSessionEnding));
                }

                foreach (Window window in childWindows.ToArray())
                {
                    // Child windows are not closed here; the task below only completes when each
                    // one closes. The confirm behavior is switched off on each of them first.
                    ConfirmWindowCloseBehavior.SetIsEnabled(window, false);

                    closeChildWindowTasks.Add(new WindowCloseCompletionSource(window).Task);
                }

                bool hasOpenWindows = closeChildWindowTasks.Count > 0;

                // Must be set before the first await: WPF reads e.Cancel when this async void
                // handler returns at that await, so setting it later would have no effect.
                e.Cancel = hasOpenWindows;

                try
                {
                    // WhenAll throws if any task faults or is cancelled. A cancellation is
                    // swallowed and leaves the main window open with its close cancelled; other
                    // exceptions go to the outer catch.
                    await Task.WhenAll(closeChildWindowTasks);

                    bool allCompleted = closeChildWindowTasks.All(t => t.IsCompleted || t.IsFaulted);
                    if (allCompleted && hasOpenWindows)
                    {
                        // Posted through the dispatcher, so the second pass runs as a new close on
                        // the UI thread rather than inside this Closing call.
                        await Application.Current.Dispatcher.InvokeAsync(() =>
                        {
                            MainWindow.Close();
                        });
                    }
                }
                catch (OperationCanceledException)
                {
                }
            }
            catch (Exception ex)
            {
                // The error is logged, and if this pass had cancelled the close, another close is
                // queued so the main window still gets a second pass.
                logger.LogError(ex);
                if (e.Cancel)
                {
                    Application.Current.Dispatcher.InvokeAsync(() =>
                    {
                        MainWindow.Close();
                    });
                }
            }
        }

        /// <summary>
        /// Only a close that is not cancelled stops tracking: the handler is detached and the
        /// window is dropped from asyncClosables. The main window then no longer waits for it, and
        /// the end-session check no longer sees it. A cancelled close leaves the window tracked.
        /// </summary>
        private void AsyncWindow_Closing(object sender, CancelEventArgs e)
        {
            if (e.Cancel == false)
            {
                (sender as Window).Closing -= AsyncWindow_Closing;
                asyncClosables.Remove(sender as IAsyncClosable);
            }
        }

        /// <summary>
        /// Every Create method here follows the same pattern: build the window, track it in
        /// asyncClosables and hook AsyncWindow_Closing. The window is returned without being shown.
        /// </summary>
        public Window CreateComposeWindow(MailCompositionContext context)
        {
            var window = mailComposerWindowFactory(context);
            asyncClosables.Add(window);
            window.Closing += AsyncWindow_Closing;

            return window;
        }

        public AppointmentViewerWindow CreateAppointmentViewerWindow()
        {
            AppointmentViewerWindow window = appointmentViewerWindowFactory();
            asyncClosables.Add(window);
            window.Closing += AsyncWindow_Closing;
            return window;
        }

        public AppointmentEditorWindow CreateAppointmentEditorWindow()
        {
            AppointmentEditorWindow window = appointmentEditorWindowFactory();
            asyncClosables.Add(window);
            window.Closing += AsyncWindow_Closing;
            return window;
        }

        public AppointmentCreatorWindow CreateAppointmentCreatorWindow()
        {
            AppointmentCreatorWindow window = appointmentCreatorWindowFactory();
            asyncClosables.Add(window);
            window.Closing += AsyncWindow_Closing;
            return window;
        }

        /// <summary>
        /// Address book, contact and group windows are constructed directly instead of through an
        /// injected factory, and each call creates a new instance.
        /// </summary>
        public AddressbookWindow CreateAddressbookWindow()
        {
            var window = new AddressbookWindow();
            asyncClosables.Add(window);
            window.Closing += AsyncWindow_Closing;
            return window;
        }

        public ContactWindow CreateContactWindow()
        {
            var window = new ContactWindow();
            asyncClosables.Add(window);
            window.Closing += AsyncWindow_Closing;
            return window;
        }

        public GroupWindow CreateGroupWindow()
        {
            var window = new GroupWindow();
            asyncClosables.Add(window);
            window.Closing += AsyncWindow_Closing;
            return window;
        }

        /// <summary>
        /// Single instance like the account wizard, but tracked in asyncClosables instead of
        /// childWindows, so closing the main window calls the wizard's CloseAsync. Owner is null if
        /// the main window does not exist yet.
        /// </summary>
        public ImportWizardWindow CreateImportWizardWindow()
        {
            if (importWizardWindow == null)
            {
                importWizardWindow = new ImportWizardWindow(logger)
                {
                    Owner = MainWindow,
                };
                importWizardWindow.ShowInTaskbar = true;

                asyncClosables.Add(importWizardWindow);
                importWizardWindow.Closing += AsyncWindow_Closing;

                // Closed, not Closing, so the results are read only after the wizard has really
                // closed.
                importWizardWindow.Closed += ImportWizardWindow_Closed;
            }
            else
            {
                ActivateAndFocusWindow(importWizardWindow);
            }

            return importWizardWindow;
        }

        private void ImportWizardWindow_Closed(object sender, EventArgs args)
        {
            importWizardWindow.Closed -= ImportWizardWindow_Closed;

            // The results are copied out before the field is set to null, because that drops this
            // manager's reference to the wizard.
            var destinationFolderItem = importWizardWindow.ViewModel.ImportFolder;
            ImportType importType = importWizardWindow.ViewModel.ImportType;
            MainLayoutType? previousLayoutType = importWizardWindow.ViewModel.RedirectLayoutType;

            importWizardWindow = null;

            ActivateAndFocusWindow(MainWindow);

            // ImportType.None leaves the layout and the selected folder unchanged.
            if (importType != ImportType.None)
            {
                MainWindow.ShowFileMenu(false, "Open");

                // Example: VcfFile switches to the Contacts layout, PstOstFile to Mail, and
                // IcsFile returns to RedirectLayoutType only if one was recorded. Any other value
                // throws NotImplementedException, after the file menu call and after the field has
                // already been cleared.
                switch (importType)
                {
                    case ImportType.PstOstFile:
                        layoutSettings.MainLayoutType = MainLayoutType.Mail;
                        break;
                    case ImportType.VcfFile:
                        layoutSettings.MainLayoutType = MainLayoutType.Contacts;
                        break;
                    case ImportType.IcsFile:
                        if (previousLayoutType != null)
                        {
                            layoutSettings.MainLayoutType = previousLayoutType.Value;
                        }
                        break;
                    default:
                        throw new NotImplementedException();
                }

                // The first access to the Lazy resolves the application view model here. The
                // folder opens in the current shell, with its Id converted to ulong.
                if (destinationFolderItem != null)
                {
                    applicationViewModelLazy.Value.CurrentShellViewModel.OpenFolder(
                        destinationFolderItem.Account,
                        (ulong)destinationFolderItem.Id);
                }
            }
        }

        /// <summary>
        /// Only ApplicationRestartException is caught and logged by message; any other exception
        /// from Register propagates to the caller.
        /// </summary>
        private void RegisterForApplicationRestart()
        {
            try
            {
                applicationRestartRegister.Register();
            }
            catch (ApplicationRestartException ex)
            {
                logger.LogError($"Error in {nameof(RegisterForApplicationRestart)}. {ex.Message}");
            }
        }

        /// <summary>
        /// Only ApplicationUnregisterException is caught and logged; any other exception from
        /// Unregister propagates to the caller.
        /// </summary>
        private void UnregisterApplicationRestart()
        {
            try
            {
                applicationRestartRegister.Unregister();
            }
            catch (ApplicationUnregisterException ex)
            {
                logger.LogError($"Error in {nameof(UnregisterApplicationRestart)}. {ex.Message}");
            }
        }
    }
}
