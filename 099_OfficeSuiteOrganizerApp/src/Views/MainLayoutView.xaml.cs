/*
 * Hosts the main organizer layout and connects its mail, calendar and contacts shell view models
 * to the surrounding window. On Loaded it binds window and global commands to the shells'
 * commands, attaches interaction triggers and dialog actions once, and then calls RunOnStartup.
 * Unloaded removes the two selection and translate subscriptions that Loaded adds. Keyboard
 * shortcuts taken from application resources switch the main layout type. Routed events from the
 * folder tree and the message list are handled later on the dispatcher. TranslateEmailCommand
 * forwards to the mail details' translate command and is enabled only when exactly one message is
 * selected.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using CommonServiceLocator;
using QuareFen.Framework.Wpf;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.App.ViewModels;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.Actions;
using OfficeSuite.Organizer.Wpf.Commands;
using OfficeSuite.Organizer.Wpf.Controls;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Events;
using OfficeSuite.Mail.Wpf.Views;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Calendar.Wpf.ViewModels;
using OfficeSuite.Contacts.Wpf.ViewModels;
using OfficeSuite.Organizer.App.Controls.MainLayout;
using Prism.Commands;
using MailListView = OfficeSuite.Mail.Wpf.Controls.MailListView.MailListView2;
using FolderTreeView = OfficeSuite.Mail.Wpf.Views.MailFoldersTreeView;


namespace OfficeSuite.Organizer.App.Views
{
	/// <summary>
	/// Interaction logic for MainLayoutView.xaml
	/// </summary>
	public partial class MainLayoutView : UserControlBase, System.ComponentModel.INotifyPropertyChanged
	{
		private readonly IGlobalCommands globalCommands;
		/// <summary>
		/// Maps each shortcut read from application resources to a layout switch; KeyDown matches
		/// keys against it.
		/// </summary>
		private readonly IReadOnlyDictionary<Shortcut, Action> shortcuts;

		public MainLayoutView(IGlobalCommands globalCommands)
		{
			InitializeComponent();

			this.globalCommands = globalCommands;

			// Routed events raised by descendant tree and list controls are caught here as they
			// bubble up to this view.
			AddHandler(AccountItemsTreeView.FolderFocusShiftEvent, new RoutedEventHandler(OnFolderFocusShift));
			AddHandler(MailMessagesListView2.MessagesCopiedEvent, new RoutedEventHandler(OnMessagesCopied));
			Loaded += MainLayoutView_Loaded;
			Unloaded += MainLayoutView_Unloaded;

			// Given to the window's OpenFolderAndSelectMessage binding so that the window can
			// reach a message through this view.
			ProxyCommand = new DelegateCommand<AccountItem>(accountItem =>
			{
				OnProxyCommandExecuted(accountItem);
			});

			TranslateEmailCommand = new DelegateCommand<string>(OnTranslateEmailCommandExecuted, OnTranslateEmailCommandCanExecute);

			// Index initializers overwrite instead of throwing, so if two resource shortcuts
			// compare equal, the later entry wins. A missing resource key makes the cast throw
			// during construction.
			shortcuts = new Dictionary<Shortcut, Action>
			{
				[(Shortcut)Application.Current.Resources["ShowMailLayoutShortcut1"]] = SelectMailLayout,
				[(Shortcut)Application.Current.Resources["ShowMailLayoutShortcut2"]] = SelectMailLayout,

				[(Shortcut)Application.Current.Resources["ShowCalendarLayoutShortcut1"]] = SelectCalendarLayout,
				[(Shortcut)Application.Current.Resources["ShowCalendarLayoutShortcut2"]] = SelectCalendarLayout,

				[(Shortcut)Application.Current.Resources["ShowContactsLayoutShortcut1"]] = SelectContactsLayout,
				[(Shortcut)Application.Current.Resources["ShowContactsLayoutShortcut2"]] = SelectContactsLayout,
			};
		}

		/// <summary>
		/// Used when XAML creates the view; it resolves IGlobalCommands from the service locator
		/// before delegating to the main constructor.
		/// </summary>
		public MainLayoutView() : this(ServiceLocator.Current.GetInstance<IGlobalCommands>())
		{
		}

		/// <summary>
		/// Returns null when DataContext is not an ApplicationViewModel. The Select*Layout methods
		/// use it without a check, so they require that data context.
		/// </summary>
		private ApplicationViewModel ViewModel => DataContext as ApplicationViewModel;

		public ICommand ProxyCommand { get; set; }
		public DelegateCommand<string> TranslateEmailCommand { get; set; }

		private void SelectCalendarLayout()
		{
			ViewModel.LayoutSettings.MainLayoutType = MainLayoutType.Calendar;
		}

		private void SelectMailLayout()
		{
			ViewModel.LayoutSettings.MainLayoutType = MainLayoutType.Mail;
		}

		private void SelectContactsLayout()
		{
			ViewModel.LayoutSettings.MainLayoutType = MainLayoutType.Contacts;
		}

		/// <summary>
		/// Switches the layout to Mail first and then opens the item's folder and selects the
		/// message. Nothing happens without an ApplicationViewModel or a mail shell.
		/// </summary>
		private void OnProxyCommandExecuted(AccountItem accountItem)
		{
			if (DataContext is ApplicationViewModel appViewModel)
			{
				var mailViewModel = appViewModel.MailShellViewModel;
				if (mailViewModel != null)
				{
					appViewModel.ChangeMainLayoutTypeCommand.Execute(MainLayoutType.Mail);
					mailViewModel.OpenFolderAndSelectMessageCommand.Execute(accountItem);
				}
			}
		}

		private void MainLayoutView_Loaded(object sender, RoutedEventArgs e)
		{
			IMainWindowCommands commands = WindowCommandsProvider.GetCommands(this);
			if (commands != null)
			{
				var appViewModel = DataContext as ApplicationViewModel;
				if (appViewModel != null)
				{
					// Loaded can fire again when the view is re-added to the visual tree, so Clear
					// runs before every Bind on each pass.
					CompositeCommandBindings.Clear(this);
					CompositeCommandBindings.Bind(this, commands.ShowHelp, () => appViewModel.ShowHelpCommand, appViewModel.ShowHelpCommand);
					CompositeCommandBindings.Bind(this, globalCommands.Import, () => appViewModel.ImportCommand, appViewModel.ImportCommand);

					var mailViewModel = appViewModel.MailShellViewModel;
					var calendarViewModel = appViewModel.CalendarShellViewModel;

					if (mailViewModel != null)
					{
						CompositeCommandBindings.Bind(this, commands.SyncMail, () => mailViewModel.SyncMailCommand, mailViewModel.SyncMailCommand);
						// The window-level commands point at this view's own proxy and translate
						// commands, not directly at view-model commands.
						CompositeCommandBindings.Bind(this, commands.OpenFolderAndSelectMessage, () => ProxyCommand, ProxyCommand);
						CompositeCommandBindings.Bind(this, commands.ShowLoginWindow, () => appViewModel.ShowLoginWindowCommand, appViewModel.ShowLoginWindowCommand);
						CompositeCommandBindings.Bind(this, commands.TranslateEmail, () => TranslateEmailCommand, TranslateEmailCommand);
						// The one-day calendar command is bound only when both the mail and
						// calendar shells exist.
						if (calendarViewModel != null)
							CompositeCommandBindings.Bind(this, commands.GoToDateOneDayViewCommand, () => calendarViewModel.CalendarScheduleViewModel2.GoToDateOneDayViewCommand, calendarViewModel.CalendarScheduleViewModel2.GoToDateOneDayViewCommand);
					}

					if (calendarViewModel != null)
					{
						CompositeCommandBindings.Bind(this, globalCommands.NewEvent, () => calendarViewModel.NewEventCommand, calendarViewModel.NewEventCommand);
						CompositeCommandBindings.Bind(this, globalCommands.NewMeeting, () => calendarViewModel.NewMeetingCommand, calendarViewModel.NewMeetingCommand);
						CompositeCommandBindings.Bind(this, globalCommands.NewOnlineMeeting, () => calendarViewModel.NewOnlineMeetingCommand, calendarViewModel.NewOnlineMeetingCommand);
						CompositeCommandBindings.Bind(this, globalCommands.EditEvents, () => calendarViewModel.EditEventsCommand, calendarViewModel.EditEventsCommand);
						CompositeCommandBindings.Bind(this, globalCommands.DeleteEvents, () => calendarViewModel.DeleteEventsCommand, calendarViewModel.DeleteEventsCommand);
						CompositeCommandBindings.Bind(this, globalCommands.ProposeNewTimeForEvents, () => calendarViewModel.ProposeNewTimeForEventsCommand, calendarViewModel.ProposeNewTimeForEventsCommand);
						CompositeCommandBindings.Bind(this, globalCommands.ReplyToEvents, () => calendarViewModel.ReplyToEventCommand, calendarViewModel.ReplyToEventCommand);
						CompositeCommandBindings.Bind(this, globalCommands.ForwardEvents, () => calendarViewModel.ForwardEventsCommand, calendarViewModel.ForwardEventsCommand);
						CompositeCommandBindings.Bind(this, globalCommands.ViewEventInCalendar, () => appViewModel.ViewEventInCalendarCommand, appViewModel.ViewEventInCalendarCommand);
					}

					var contactsViewModel = appViewModel.ContactsShellViewModel;
					if (contactsViewModel != null)
					{
						CompositeCommandBindings.Bind(this, globalCommands.ShowAddressBook, () => contactsViewModel.ShowAddressbookCommand, contactsViewModel.ShowAddressbookCommand);
						CompositeCommandBindings.Bind(this, globalCommands.NewContact, () => contactsViewModel.NewItemCommand, contactsViewModel.NewItemCommand);
						CompositeCommandBindings.Bind(this, globalCommands.NewContactGroup, () => contactsViewModel.NewGroupCommand, contactsViewModel.NewGroupCommand);
					}

					if (mailViewModel != null)
					{
						// Removing before adding leaves exactly one subscription, however many
						// times Loaded runs.
						mailViewModel.MainLayoutMailListViewModel.Selection.SelectionChanged -= Selection_SelectionChanged;
						mailViewModel.MailDetailsViewModel.TranslateCommand.CanExecuteChanged -= TranslateCommand_CanExecuteChanged;
						mailViewModel.MainLayoutMailListViewModel.Selection.SelectionChanged += Selection_SelectionChanged;
						mailViewModel.MailDetailsViewModel.TranslateCommand.CanExecuteChanged += TranslateCommand_CanExecuteChanged;
					}

					// A shell's request for the application settings window opens it over this view's window.
					foreach (var shell in new OfficeSuite.Organizer.Wpf.ViewModels.Base.ShellViewModelBase[] { mailViewModel, calendarViewModel, contactsViewModel }.Where(shell => shell != null))
					{
						// Uses the same remove-then-add pattern, so each shell holds the settings
						// handler once across repeated Loaded passes.
						shell.OpenApplicationSettingsInteraction.Raised -= OnOpenApplicationSettingsRequested;
						shell.OpenApplicationSettingsInteraction.Raised += OnOpenApplicationSettingsRequested;
					}

					// The mail list's and the folder tree's compose requests open the compose window over this view's window, wired once.
					if (composeTriggers == null && mailViewModel != null)
					{
						// Builds one EventTrigger for each compose request that is not null. Once
						// the list exists, even if it is empty, later Loaded passes skip this
						// block.
						composeTriggers = new[] { mailViewModel.MainLayoutMailListViewModel?.OpenComposeEmailWindowInteraction, mailViewModel.MailFoldersTreeViewModel?.OpenComposeEmailWindowInteraction }
							.Where(request => request != null)
							.Select(request => new Microsoft.Xaml.Behaviors.EventTrigger("Raised") { SourceObject = request }).ToList();
						foreach (var trigger in composeTriggers)
						{
							// Each trigger gets its own action instance, attached to this view,
							// with services resolved once at wiring time.
							var action = new OfficeSuite.Mail.Wpf.Core.OpenComposeEmailWindowAction
							{
								ComposeWindowService = ServiceLocator.Current.GetInstance<OfficeSuite.Mail.Wpf.Windows.Services.IComposeWindowService>(),
								AdditionalHeadersProvider = ServiceLocator.Current.GetInstance<OfficeSuite.Organizer.Core.ServiceInterfaces.IMailMessageAdditionalHeadersProvider>()
							};
							action.Attach(this);
							trigger.Actions.Add(action);
							// Added to this view's Behaviors triggers, which stay in place after
							// Unloaded.
							Microsoft.Xaml.Behaviors.Interaction.GetTriggers(this).Add(trigger);
						}
					}

					// The mail list's destination-folder request opens the folder picker, and new mail's
					// toast request shows a desktop toast over the main window, wired once.
					if (folderTrigger == null && mailViewModel != null)
					{
						var folderAction = new OfficeSuite.Organizer.Wpf.Actions.SelectFolderDialogAction();
						folderAction.Attach(this);
						// The source is null when there is no mail list view model. Setting
						// folderTrigger still marks this block as done.
						folderTrigger = new Microsoft.Xaml.Behaviors.EventTrigger("Raised") { SourceObject = mailViewModel.MainLayoutMailListViewModel?.OpenFolderDialogInteraction };
						folderTrigger.Actions.Add(folderAction);
						Microsoft.Xaml.Behaviors.Interaction.GetTriggers(this).Add(folderTrigger);

						var toastTrigger = new System.Windows.Interactivity.EventTrigger("Raised") { SourceObject = mailViewModel.UnseenMessagesNotificator.ToastNotificationInteractionRequest };
						toastTrigger.Actions.Add(new GalreRex.Mail.Wpf.Core.ToastNotificationAction { DesktopNotificationFactory = () => ServiceLocator.Current.GetInstance<OfficeSuite.Organizer.Wpf.DesktopNotifications.IDesktopNotifier>() });
						// This trigger goes on the containing window's Interactivity triggers, not
						// on the view's Behaviors triggers.
						System.Windows.Interactivity.Interaction.GetTriggers(Window.GetWindow(this)).Add(toastTrigger);

						// A mail account's untrusted server certificate asks Yes or No, the tick trusting it for good.
						this.AttachInteraction(mailViewModel.ConfirmationCertificateInteraction, new OfficeSuite.Organizer.Wpf.Actions.ShowCheckBoxMessageBoxDialogAction
						{
							MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton.YesNo,
							CheckBoxText = QuareFen.Localization.Resources.SharedStrings.GeneralDialog_DontAskAgain,
						});

						// The list's permanent delete and its actions on selected groups ask first (OK goes on, the tick stops
						// the asking), a sent message's Edit opens it in its own viewer window, and the list's print prints the
						// message that the details show.
						var mailListViewModel = mailViewModel.MainLayoutMailListViewModel;
						if (mailListViewModel != null)
						{
							this.AttachInteraction(mailListViewModel.ConfirmationPermanentDeleteInteraction, new OfficeSuite.Organizer.Wpf.Actions.ShowCheckBoxMessageBoxDialogAction
							{
								MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton.OKCancel,
								CheckBoxText = QuareFen.Localization.Resources.SharedStrings.DontAskAgain,
							});
							this.AttachInteraction(mailListViewModel.ConfirmGroupItemCommandInteraction, new OfficeSuite.Organizer.Wpf.Actions.ShowCheckBoxMessageBoxDialogAction
							{
								MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton.OKCancel,
								Text = "The command runs on every message of the selected groups.",
								CheckBoxText = QuareFen.Localization.Resources.SharedStrings.DontAskAgain,
							});
							this.AttachInteraction(mailListViewModel.OpenMailViewerWindowInteraction, new OfficeSuite.Mail.Wpf.Core.OpenMailViewerWindowAction
							{
								MailViewerWindowService = ServiceLocator.Current.GetInstance<OfficeSuite.Mail.Wpf.Windows.Services.IMailViewerWindowService>()
							});
							// Its notices (a message that could not be saved) show in a message box.
							this.AttachInteraction(mailListViewModel.NotificationDialogInteraction, new ShowSimpleMessageBoxDialogAction());
							// Subscribed only inside the once-only block, so Loaded never adds
							// this handler twice. The list's print request is forwarded to the
							// details view model's print request without awaiting it. The list
							// request completes straight away with a null result.
							mailListViewModel.PrintInteractionRequest.Raised += (sender, args) =>
							{
								_ = mailViewModel.MailDetailsViewModel?.PrintInteractionRequest.RaiseAsync();
								args.Callback(null);
							};
						}
					}

					// Called last, after every binding and trigger above is in place, and again on
					// each later Loaded pass that gets this far.
					appViewModel.RunOnStartup();
				}
			}
		}

		/// <summary>
		/// Stays null until the first Loaded with a mail shell, which makes the compose wiring run
		/// only once.
		/// </summary>
		private List<Microsoft.Xaml.Behaviors.EventTrigger> composeTriggers;

		private Microsoft.Xaml.Behaviors.EventTrigger folderTrigger;

		private void OnOpenApplicationSettingsRequested(object sender, QuareFen.Wpf.InteractionRequest.InteractionRequestedEventArgs<object> e)
		{
			// Context must be an OpenApplicationSettingsNotification, otherwise the cast throws.
			// The window is shown for its Category with this view's window as owner.
			ServiceLocator.Current.GetInstance<OfficeSuite.Organizer.Wpf.Windows.Services.IApplicationSettingsWindowService>()
				.ShowWindow(((OpenApplicationSettingsNotification)e.Context).Category, Window.GetWindow(this));
			// Completes the interaction request with no result once ShowWindow returns.
			e.Callback(null);
		}

		/// <summary>
		/// Undoes only the two subscriptions made in Loaded. Triggers, shell handlers and command
		/// bindings are left in place.
		/// </summary>
		private void MainLayoutView_Unloaded(object sender, RoutedEventArgs e)
		{
			var mailViewModel = ViewModel?.MailShellViewModel;
			if (mailViewModel != null)
			{
				mailViewModel.MainLayoutMailListViewModel.Selection.SelectionChanged -= Selection_SelectionChanged;
				mailViewModel.MailDetailsViewModel.TranslateCommand.CanExecuteChanged -= TranslateCommand_CanExecuteChanged;
			}
		}

		/// <summary>
		/// Enabling the proxy translate command depends on the details' translate command and on
		/// the list selection. These two handlers re-query it when either of them changes.
		/// </summary>
		private void TranslateCommand_CanExecuteChanged(object sender, EventArgs e)
		{
			TranslateEmailCommand?.RaiseCanExecuteChanged();
		}

		private void Selection_SelectionChanged(object sender, System.EventArgs e)
		{
			TranslateEmailCommand?.RaiseCanExecuteChanged();
		}

		public ILogger Logger
		{
			get;
			set;
		}

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

		/// <summary>
		/// CallerMemberName supplies the calling member's name, so a property setter can call it
		/// with no argument.
		/// </summary>
		public void RaisePropertyChanged([CallerMemberName] string propertyName = null)
		{
			PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}

		private void OnFolderFocusShift(object sender, RoutedEventArgs routedEventArgs)
		{
			// Deferred through the dispatcher, so focus moves after the current routed event has
			// finished.
			Dispatcher.InvokeAsync(() =>
			{
				// The mailMessages list gets focus only while the window is active.
				// ForceFocusSelected then focuses MailMessagesListView whether or not the window
				// is active, and both can run in one pass.
				if (Window.GetWindow(this)?.IsActive == true)
				{
					this.FindChild<MailListView>("mailMessages")?.FocusSelectedItem(true);
				}

				if (routedEventArgs is FolderFocusShiftEventArgs folderFocusShiftEventArgs && folderFocusShiftEventArgs.ForceFocusSelected)
				{
					this.FindChild<MailMessagesListView2>("MailMessagesListView")?.FocusSelectedItem(true);
				}
			});
		}

		private void OnMessagesCopied(object sender, RoutedEventArgs e)
		{
			// Deferred through the dispatcher, then handed to the FoldersTreeView child found by
			// name.
			Dispatcher.InvokeAsync(() =>
			{
				var folderTreeView = this.FindChild<FolderTreeView>("FoldersTreeView");
				folderTreeView.HandleMessagesCopied();
			});
		}

		/// <summary>
		/// Walks up the visual tree recursively and returns the nearest ancestor of type T. It
		/// returns null once it reaches a node with no parent.
		/// </summary>
		private T FindParent<T>(DependencyObject child) where T : DependencyObject
		{
			DependencyObject parentObject = System.Windows.Media.VisualTreeHelper.GetParent(child);

			if (parentObject == null)
				return null;

			var parent = parentObject as T;
			if (parent != null)
				return parent;

			return FindParent<T>(parentObject);
		}

		internal void LoadLayoutSettings()
		{
			// Marks mainLayoutPanel for re-measuring, so the next layout pass sizes it again.
			mainLayoutPanel.InvalidateMeasure();
		}

		private void UserControlBase_KeyDown(object sender, KeyEventArgs e)
		{
			// Modifiers must match exactly, so Ctrl+Shift plus a key does not trigger a Ctrl-only
			// shortcut for that key. The first matching entry wins.
			Action action = shortcuts
				.Where(s => s.Key.Modifiers == e.KeyboardDevice.Modifiers && s.Key.Key == e.Key)
				.Select(x => x.Value)
				.FirstOrDefault();

			if (action != null)
			{
				// The key is marked handled before the action runs, so it does not route on to
				// other handlers.
				e.Handled = true;
				action();
			}
		}

		private bool OnTranslateEmailCommandCanExecute(string toLang)
		{
			bool result = false;
			if (DataContext is ApplicationViewModel appViewModel)
			{
				var mailViewModel = appViewModel.MailShellViewModel;
				if (mailViewModel != null)
					result = mailViewModel.MailDetailsViewModel.TranslateCommand.CanExecute(toLang) && mailViewModel.MainLayoutMailListViewModel.Selection.IsSingleSelection;
			}

			return result;
		}

		/// <summary>
		/// Passes the target language straight to the details' translate command, and does nothing
		/// without a mail shell.
		/// </summary>
		private void OnTranslateEmailCommandExecuted(string toLang)
		{
			if (DataContext is ApplicationViewModel appViewModel)
			{
				var mailViewModel = appViewModel.MailShellViewModel;
				if (mailViewModel != null)
					mailViewModel.MailDetailsViewModel.TranslateCommand.Execute(toLang);
			}
		}
	}
}
