/*
 * Creates and tracks the app's top-level WPF windows: the main window, the account wizard, and the
 * mail, appointment and contact windows handed out through the factory interfaces. ShowStartWindow
 * shows the main window when any user account exists, and the account wizard otherwise.
 * ShowMainWindow builds the main window on its first call and reuses it after that, then queues
 * command-line handling and compose restore on the dispatcher. Every window from a Create method
 * goes into asyncClosables and leaves it when its own Closing is not cancelled; closing the main
 * window first waits for those windows. The wizard lives in one field that the show, create, close
 * and activate paths share, and it is cleared on the wizard's Closed event.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Calendar.Wpf.Data;
using OfficeSuite.Calendar.Wpf.WindowServices;
using OfficeSuite.Calendar.Wpf.Windows.Appointments;
using OfficeSuite.Contacts.Wpf.WindowServices;
using OfficeSuite.Contacts.Wpf.Windows;
using OfficeSuite.Mail.Core;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Mail.Wpf.Core;
using OfficeSuite.Mail.Wpf.Messages;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Mail.Wpf.Windows;
using OfficeSuite.Mail.Wpf.Windows.Services;
using OfficeSuite.Organizer.App.Windows;
using OfficeSuite.Organizer.App.Windows.Services;
using OfficeSuite.Organizer.App.Wizard.Data;
using OfficeSuite.Organizer.App.Wizard.ViewModels;
using OfficeSuite.Organizer.App.Wizard.Windows;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Configuration;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Enums;
using OfficeSuite.Organizer.Wpf.Events;
using OfficeSuite.Organizer.Wpf.Windows;
using System;
using MiraLor.Localization;
using MiraLor.Utils;
using QuareFen.Logging;
using OfficeSuite.Framework;
using System.IO;

namespace OfficeSuite.Organizer.App.Core
{
	public class WindowsManager : IWindowsManager, IComposeWindowFactory, IAppointmentEditorWindowFactory, IContactWindowFactory, IAccountWizardWindowFactory
	{
		/// <summary>
		/// Only stores the injected services and window factories; no window exists until
		/// ShowStartWindow, ShowMainWindow or a Create method runs.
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
			ILocalization localization,
			IObserver<UnseenMessagesMarkedAsSeen> unseenMessagesMarkedAsSeenObserver,
			IOrganizerAnalytics analytics,
			ILayoutSettings layoutSettings,
			Func<CalendarEvent, AppointmentEditorWindow> appointmentEditorWindowFactory,
			Func<AppointmentCreatorContext, AppointmentCreatorWindow> appointmentCreatorWindowFactory,
			Func<CalendarEvent, AppointmentViewerWindow> appointmentViewerWindowFactory,
			Func<CalendarEvent, ProposeNewTimeWindow> appointmentProposeWindowFactory,
			Func<MailCompositionContext, MailComposerWindow> mailComposerWindowFactory)
		{
			this.logger = logger;
			this.application = application;
			this.argumentsHandlerFascade = argumentsHandlerFascade;
			this.dispatcher = dispatcher;
			this.settings = settings;
			this.localization = localization;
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
			this.appointmentProposeWindowFactory = appointmentProposeWindowFactory;
			this.mailComposerWindowFactory = mailComposerWindowFactory;
		}

		/// <summary>
		/// Null until the first ShowMainWindow call, which is why the close, hide and focus paths
		/// check it for null.
		/// </summary>
		public MainWindow MainWindow { get; set; }

#pragma warning disable SA1600 // Elements should be documented
		Window IWindowsManager.MainWindow => this.MainWindow;
#pragma warning restore SA1600 // Elements should be documented

		/// <summary>
		/// Does nothing when the account cannot be found. Otherwise it shows the message if its
		/// summary still exists, marks it read and Seen, and then reports the message as seen.
		/// </summary>
		public void OpenMailViewer(int accountId, int messageId)
		{
			var account = application.GetAccount<IMailAccount>(accountId);
			// Messages can be deleted outside the app in multiaccount mode (such as other calls of OpenMailViewer)
			// This can cause NullReferenceException
			if (account != null)
			{
				var messageSummary = account.MailMessages.GetMessageSummary(messageId);
				if (messageSummary != null)
				{
					// The factory takes a one-element array of summaries, so First picks the
					// single view model it produces.
					var messageVm =
						mailMessageSummaryViewModelFactory
							.Create(
								FolderOptions.OnlyFirstLevel | FolderOptions.OnlyLocal,
								new IMailMessageSummaryLight[] { messageSummary })
							.First();
					var vm = mailMessageViewModelFactory.Invoke(messageVm);

					mailViewerWindowService.ShowMailViewerWindow(
						new MailViewContext()
						{
							SourceAccount = account?.Account,
							MailMessage = vm,
						},
						new MailViewerWindowContext()
						{
							Application = application as IMailApplication,
							Localization = localization,
						});
					// Clears the view model's Unread flag, then asks the account to set the Seen
					// flag on that same view model.
					vm.Unread = false;
					account.ModifyFlags(new[] { vm }, Mail.Common.Enums.MailMessageFlags.Seen, FlagOperation.Set);
				}

				// Runs whenever the account exists, even if the message summary was not found.
				unseenMessagesMarkedAsSeenObserver.OnNext(new UnseenMessagesMarkedAsSeen()
				{
					AccountMessages = new[] { new AccountItem(account.Account, messageId) },
				});
			}
		}

#pragma warning disable SA1600 // Elements should be documented
		public event EventHandler<EventArgs> StartWindowShown;

		public event EventHandler<AccountWizardWindowClosedEventArgs> AccountWizardWindowClosed;

		public event EventHandler<WindowEventArgs> MainWindowCreated;

		public event EventHandler<WindowEventArgs> MainWindowLoaded;

		public event EventHandler<WindowEventArgs> MainWindowShown;
#pragma warning restore SA1600 // Elements should be documented

		/// <summary>
		/// Invoke runs ShowMainWindow synchronously on the WPF dispatcher, so StartWindowShown is
		/// raised only after the main window or the wizard has been shown.
		/// </summary>
		public void ShowStartWindow(IAccount mailAccount, string[] commandLineArgs)
		{
			if (application.UserAccounts.Count() > 0)
			{
				System.Windows.Application.Current.Dispatcher.Invoke(() =>
				{
					this.ShowMainWindow(mailAccount, commandLineArgs);
				});
			}
			else
			{
				ShowAccountWizardWindow();
			}

			StartWindowShown?.Invoke(this, EventArgs.Empty);
		}

		public void ShowMainWindow(IAccount mailAccount, string[] commandLineArgs)
		{
			analytics.TrackTimeSinceProcessStart("MainWindowCreating");
			// Layout settings are loaded before the window is constructed. Loaded and Closing are
			// hooked before Show so that the first Loaded event is not missed.
			if (MainWindow == null)
			{
				layoutSettings.Load();
				MainWindow = new App.Windows.MainWindow();
				MainWindowCreated?.Invoke(this, new WindowEventArgs { Window = MainWindow });

				MainWindow.Loaded += MainWindow_Loaded;
				MainWindow.Closing += MainWindow_Closing;
				MainWindow.Show();

				// If the wizard was opened before the main window existed, it gets the main window
				// as owner here, so it stays above it.
				if (this.accountWizardWindow != null)
				{
					this.accountWizardWindow.Owner = MainWindow;   // Activate the main window if it was set as its owner
				}
			}
			else
			{
				// Later calls reuse the existing window instead of creating a second one.
				MainWindow.Reinitialize();

				MainWindow.Show();
			}

			analytics.TrackTimeSinceProcessStart("MainWindowOpened");
			logger.Log(LogType.Info, $"Application startup time: {ProcessStartupInfo.TimeSinceProcessStart.TotalMilliseconds}ms");
			// When the wizard is open, focus is left on it and the main window is only
			// reinitialized and shown.
			if (this.accountWizardWindow == null)
			{
				// only if the account wizard is in foreground, do not set the focus on the main window
				// in this case, we just do Reinitialize above
				this.ActivateAndFocusWindow(MainWindow);
			}

			// Both actions are queued on the dispatcher instead of running inline, so
			// ShowMainWindow returns and raises MainWindowShown without waiting for them.
			dispatcher.InvokeAsync(() =>
			{
				this.argumentsHandlerFascade.HandleArguments(mailAccount, commandLineArgs);
			});

			dispatcher.InvokeAsync(() =>
			{
				this.composeWindowService.RestoreCompose(MainWindow);
			});

			MainWindowShown?.Invoke(this, new WindowEventArgs { Window = MainWindow });
		}

		/// <summary>
		/// Gives priority to a visible wizard. With no arguments it brings the main window forward,
		/// and otherwise it passes the arguments to the handler instead of activating anything.
		/// </summary>
		public void ActivateActiveWindow(IAccount mailAccount, string[] commandLineArgs)
		{
			if (this.accountWizardWindow != null && this.accountWizardWindow.IsVisible)
			{
				this.ActivateAndFocusWindow(this.accountWizardWindow);
			}
			else if (commandLineArgs == null || commandLineArgs.Length == 0)
			{
				this.ActivateAndFocusWindow(this.MainWindow);
			}
			else
			{
				this.argumentsHandlerFascade.HandleArguments(mailAccount, commandLineArgs);
			}
		}

		public void CloseComposeWindows()
		{
			// Starts the asynchronous close and returns at once, without waiting for the windows
			// to close.
			CloseComposeWindowsAsync().Forget(logger);
		}

		private async Task CloseComposeWindowsAsync()
		{
			var tasks = new List<Task>();
			// Scans every open application window that implements IAsyncClosable, not only the
			// ones in asyncClosables, and closes them all in parallel.
			foreach (var cw in System.Windows.Application.Current.Windows.OfType<IAsyncClosable>())
			{
				tasks.Add(cw.CloseAsync(false));
			}

			await Task.WhenAll(tasks);
		}

		private void ActivateAndFocusWindow(Window window)
		{
			if (window != null)
			{
				window.Activate();
				// Setting Topmost to true and back to false pulls the window in front of the
				// others without leaving it pinned on top.
				window.Topmost = true;  // important
				window.Topmost = false; // important
				// Activation alone does not restore a minimized window, so the state is reset
				// explicitly.
				if (window.WindowState == WindowState.Minimized)
				{
					window.WindowState = WindowState.Normal;
				}
			}
		}

		private void ShowAccountWizardWindow()
		{
			Log.WriteDebug("EldaNix", "ShowAccountWizardWindow start");

			Log.WriteDebug("EldaNix", "ShowAccountWizardWindow creating window");
			// CreateAccountWizardWindow returns the existing wizard if one is already open.
			this.accountWizardWindow = CreateAccountWizardWindow();
			Log.WriteDebug("EldaNix", "ShowAccountWizardWindow window ready");

			Log.WriteDebug("EldaNix", "ShowAccountWizardWindow creating view model");
			Log.WriteDebug("EldaNix", "ShowAccountWizardWindow view model ready");

			this.accountWizardWindow.WizardCompleted += AccountWizard_Completed;

			this.ShowAccountWizardWindow(this.accountWizardWindow);
		}

		private void ShowAccountWizardWindow(Window accountWizardWindow)
		{
			accountWizardWindow.Show();
			accountWizardWindow.Activate();
			accountWizardWindow.Topmost = true;  // important
			accountWizardWindow.Topmost = false; // important
		}

		/// <summary>
		/// The view model's GoToInbox and Account are read before the field is cleared, because
		/// they are reached only through that field. When GoToInbox is set, the main window
		/// switches to the mail layout and selects the account's inbox.
		/// </summary>
		private void AccountWizardWindow_Closed(object sender, EventArgs args)
		{
			this.accountWizardWindow.Closed -= AccountWizardWindow_Closed;

			var goToInbox = this.accountWizardWindow.ViewModel?.GoToInbox ?? false;
			var account = this.accountWizardWindow.ViewModel?.Account;

			this.accountWizardWindow = null;
			this.ActivateAndFocusWindow(this.MainWindow);

			if (goToInbox)
			{
				this.MainWindow.ShowFileMenu(false, MiraLor.StartFileMenuItems.MailMessages);
				this.layoutSettings.MainLayoutType = MainLayoutType.Mail;

				if (account != null)
				{
					if (this.MainWindow.ShellViewModel is MailShellViewModel shell)
					{
						var tree = shell.MailFoldersTreeViewModel;

						// Falls back to the account's root folder when its inbox cannot be
						// selected.
						if (!tree.TrySelectInbox(account))
						{
							tree.TrySelectRoot(account);
						}
					}
				}
			}
		}

		/// <summary>
		/// Keeps a single wizard. The first call creates it, with MainWindow as owner (still null
		/// at first start-up) and tracked as an async-closable window. Later calls focus and return
		/// the existing one.
		/// </summary>
		public AccountWizardWindow CreateAccountWizardWindow()
		{
			if (this.accountWizardWindow == null)
			{
				accountWizardWindow = new AccountWizardWindow { Owner = this.MainWindow };
				accountWizardWindow.ShowInTaskbar = true;
				this.asyncClosables.Add(accountWizardWindow);
				accountWizardWindow.Closing += AsyncWindow_Closing;
				accountWizardWindow.Closed += AccountWizardWindow_Closed;
			}
			else
			{
				this.ActivateAndFocusWindow(accountWizardWindow);
			}

			return accountWizardWindow;
		}

		/// <summary>
		/// Unhooks itself, so each wizard raises AccountWizardWindowClosed at most once through
		/// this handler. The event fires on completion, not when the window actually closes.
		/// </summary>
		private void AccountWizard_Completed(object sender, WizardCompletedEventArgs e)
		{
			(sender as AccountWizardWindow).WizardCompleted -= this.AccountWizard_Completed;

			// For example, if e.AccountAdded is false, the event reports ModifiedExisting.
			var type = e.AccountAdded ? AccountWizardCompletionType.AccountAdded : AccountWizardCompletionType.ModifiedExisting;
			this.AccountWizardWindowClosed?.Invoke(this, new AccountWizardWindowClosedEventArgs { WizardCompletionsType = type });
		}

		/// <summary>
		/// Closes the main window if it exists. Otherwise only the wizard can be open, so the
		/// wizard is closed. Any exception is swallowed.
		/// </summary>
		public void CloseMainWindow()
		{
			try
			{
				if (this.MainWindow != null)
				{
					this.MainWindow.Close();
				}
				else
				{
					// First day login flow
					this.accountWizardWindow?.Close();
				}
			}
			catch (Exception)
			{
				// ignore this errors
			}
		}

		/// <summary>
		/// Hides the main window without closing it, so a later ShowMainWindow can show it again.
		/// </summary>
		public void HideMainWindow()
		{
			try
			{
				if (this.MainWindow != null)
				{
					this.MainWindow.Hide();
				}
			}
			catch (Exception)
			{
				// ignore this errors
			}
		}

		private void MainWindow_Loaded(object sender, RoutedEventArgs e)
		{
			MainWindowLoaded?.Invoke(this, new WindowEventArgs { Window = MainWindow });
		}

		/// <summary>
		/// async void handler. Asks every tracked window to close and cancels the main window's
		/// close while any are still tracked. Once they have all finished, it closes the main
		/// window again, which runs this handler a second time.
		/// </summary>
		private async void MainWindow_Closing(object sender, CancelEventArgs e)
		{
			try
			{
				var asyncClosableTasks = new List<Task>();
				// ToArray takes a snapshot of the list, because a window's Closing handler removes
				// it from asyncClosables while this loop runs.
				foreach (var asyncClosable in asyncClosables.ToArray())
				{
					asyncClosableTasks.Add(asyncClosable.CloseAsync(true));
				}

				// The count is checked after the CloseAsync calls start. For example, if both of
				// two compose windows close at once and remove themselves, the count is 0, Cancel
				// stays false and the main window closes right away.
				var isCancellingClosure = this.asyncClosables.Count > 0;
				// Must be set before the first await, because WPF reads Cancel as soon as the
				// handler returns control at that await.
				e.Cancel = isCancellingClosure;

				try
				{
					await Task.WhenAll(asyncClosableTasks);

					// Task.WhenAll throws if any task fails or is cancelled, so this point is
					// reached only after all tasks completed normally. A cancelled task leads to
					// the empty catch below, which leaves the main window open.
					var shouldCloseAsyncClosables = asyncClosableTasks.All(t => t.IsCompleted || t.IsFaulted);
					if (shouldCloseAsyncClosables)
					{
						await System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
						{
							this.MainWindow.Close();
						});
					}
				}
				catch (OperationCanceledException)
				{
				}
			}
			catch (Exception ex)
			{
				logger.LogException(ex);
				// After an unexpected error, a close that had been cancelled is still carried out
				// by queuing another Close.
				if (e.Cancel)
				{
					System.Windows.Application.Current.Dispatcher.InvokeAsync(() =>
					{
						this.MainWindow.Close();
					});
				}
			}
		}

		/// <summary>
		/// Stops tracking the window only if no earlier handler cancelled its close. A cancelled
		/// window stays in asyncClosables and keeps this handler.
		/// </summary>
		private void AsyncWindow_Closing(object sender, CancelEventArgs e)
		{
			if (!e.Cancel)
			{
				(sender as Window).Closing -= AsyncWindow_Closing;
				this.asyncClosables.Remove(sender as IAsyncClosable);
			}
		}

		public Window CreateComposeWindow(MailCompositionContext context)
		{
			// Each Create method registers the new window for the main window's close sequence and
			// returns it without showing it.
			var window = this.mailComposerWindowFactory(context);
			this.asyncClosables.Add(window);
			window.Closing += AsyncWindow_Closing;
			return window;
		}

		public AppointmentViewerWindow CreateAppointmentViewerWindow(CalendarEvent calendarEvent)
		{
			var window = this.appointmentViewerWindowFactory(calendarEvent);
			this.asyncClosables.Add(window);
			window.Closing += AsyncWindow_Closing;
			return window;
		}

		public AppointmentEditorWindow CreateAppointmentEditorWindow(CalendarEvent calendarEvent)
		{
			var window = this.appointmentEditorWindowFactory(calendarEvent);
			this.asyncClosables.Add(window);
			window.Closing += AsyncWindow_Closing;
			return window;
		}

		public AppointmentCreatorWindow CreateAppointmentCreatorWindow(AppointmentCreatorContext context)
		{
			var window = this.appointmentCreatorWindowFactory(context);
			this.asyncClosables.Add(window);
			window.Closing += AsyncWindow_Closing;
			return window;
		}

		public AddressbookWindow CreateAddressbookWindow()
		{
			var window = new AddressbookWindow();
			this.asyncClosables.Add(window);
			window.Closing += AsyncWindow_Closing;
			return window;
		}

		public ContactWindow CreateContactWindow()
		{
			var window = new ContactWindow();
			this.asyncClosables.Add(window);
			window.Closing += AsyncWindow_Closing;
			return window;
		}

		public GroupWindow CreateGroupWindow()
		{
			var window = new GroupWindow();
			this.asyncClosables.Add(window);
			window.Closing += AsyncWindow_Closing;
			return window;
		}

		/// <summary>
		/// Windows that must finish closing before the main window may close. Entries are added by
		/// the Create methods and removed in AsyncWindow_Closing.
		/// </summary>
		private readonly List<IAsyncClosable> asyncClosables = new List<IAsyncClosable>();
		
		/// <summary>
		/// Non-null only while a wizard window exists; AccountWizardWindow_Closed resets it to
		/// null.
		/// </summary>
		private AccountWizardWindow accountWizardWindow;
		private readonly ILogger logger;
		private readonly IApplication application;
		private readonly ICommandLineArgumentsHandlerFascade argumentsHandlerFascade;
		private readonly IDispatcher dispatcher;
		private readonly IGlobalSettings settings;
		private readonly ILocalization localization;
		private readonly IObserver<UnseenMessagesMarkedAsSeen> unseenMessagesMarkedAsSeenObserver;
		private readonly IOrganizerAnalytics analytics;
		private readonly ILayoutSettings layoutSettings;
		private readonly IComposeWindowService composeWindowService;
		private readonly IMailViewerWindowService mailViewerWindowService;
		private readonly IMailMessageSummaryViewModelFactory mailMessageSummaryViewModelFactory;
		private readonly Func<MailMessageSummaryViewModel, MailMessageViewModel> mailMessageViewModelFactory;
		private readonly Func<CalendarEvent, AppointmentEditorWindow> appointmentEditorWindowFactory;
		private readonly Func<AppointmentCreatorContext, AppointmentCreatorWindow> appointmentCreatorWindowFactory;
		private readonly Func<CalendarEvent, AppointmentViewerWindow> appointmentViewerWindowFactory;
		private readonly Func<CalendarEvent, ProposeNewTimeWindow> appointmentProposeWindowFactory;
		private readonly Func<MailCompositionContext, MailComposerWindow> mailComposerWindowFactory;
	}
}
