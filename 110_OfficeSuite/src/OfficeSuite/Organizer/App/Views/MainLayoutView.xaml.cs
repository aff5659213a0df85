/*
 * Hosts the main layout and wires application-wide commands to the mail, calendar and contacts
 * shell view models of an ApplicationViewModel data context. On each Loaded it clears the bindings
 * owned by this view and rebinds commands only for the shells that exist. Routed events from the
 * folder tree and the email list are handled later on the dispatcher, to move focus to the
 * selected message or to tell the folder tree that messages were copied.
 */
using CommonServiceLocator;
using OfficeSuite.Calendar.Wpf.ViewModels;
using OfficeSuite.Contacts.Wpf.ViewModels;
using OfficeSuite.Framework;
using OfficeSuite.Mail.Wpf.Controls.MailListView;
using OfficeSuite.Mail.Wpf.ViewModels;
using OfficeSuite.Mail.Wpf.Views;
using OfficeSuite.Organizer.App.Controls.MainLayout;
using OfficeSuite.Organizer.App.ViewModels;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.Commands;
using OfficeSuite.Organizer.Wpf.Controls;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Events;
using Prism.Commands;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

namespace OfficeSuite.Organizer.App.Views
{
    public partial class MainLayoutView : UserControlBase, INotifyPropertyChanged
    {
        private readonly IGlobalCommands _globalCommands;

        public MainLayoutView(IGlobalCommands globalCommands)
        {
            InitializeComponent();
            _globalCommands = globalCommands;

            // Registering on this control lets folder-focus and messages-copied events raised by
            // descendant controls reach these handlers as they route through it.
            this.AddHandler(AccountItemsTreeView.FolderFocusShiftEvent, new RoutedEventHandler(OnFolderFocusShift));
            this.AddHandler(EmailListView.MessagesCopiedEvent, new RoutedEventHandler(OnMessagesCopied));

            this.Loaded += MainLayoutView_Loaded;

            // ProxyCommand switches to the mail layout before opening the folder, so the chosen
            // message is shown in the mail view.
            ProxyCommand = new DelegateCommand<AccountItem>((accountItem) =>
            {
                OnProxyCommandExecuted(accountItem);
            });
        }

        public MainLayoutView()
            : this(ServiceLocator.Current.GetInstance<IGlobalCommands>())
        {
        }

        public ICommand ProxyCommand { get; set; }

        private void OnProxyCommandExecuted(AccountItem accountItem)
        {
            if (DataContext is ApplicationViewModel viewModel)
            {
                var mailShellViewModel = viewModel.MailShellViewModel;
                if (mailShellViewModel is not null)
                {
                    viewModel.ChangeMainLayoutTypeCommand.Execute(MainLayoutType.Mail);
                    mailShellViewModel.OpenFolderAndSelectMessageCommand.Execute(accountItem);
                }
            }
        }

        private void MainLayoutView_Loaded(object sender, RoutedEventArgs e)
        {
            // Both early returns leave any earlier bindings in place, because Clear only runs once
            // the window commands and the ApplicationViewModel have both been found.
            var windowCommands = WindowCommandsProvider.GetCommands(this);
            if (windowCommands == null)
            {
                return;
            }

            if (DataContext is not ApplicationViewModel appViewModel)
            {
                return;
            }

            // Loaded can fire more than once in WPF, and clearing the bindings owned by this view
            // first means each load starts from an empty set.
            CompositeCommandBindings.Clear(this);

            var mailShellViewModel = appViewModel.MailShellViewModel;
            if (mailShellViewModel is not null)
            {
                // ShowLoginWindow targets the application view model, yet it is bound only when a
                // mail shell exists.
                CompositeCommandBindings.Bind(this, () => windowCommands.SyncMail, () => mailShellViewModel.SyncMailCommand);
                // Routing through ProxyCommand instead of the mail shell's own command makes the
                // switch to the Mail layout happen first.
                CompositeCommandBindings.Bind(this, () => windowCommands.OpenFolderAndSelectMessage, () => ProxyCommand);
                CompositeCommandBindings.Bind(this, () => windowCommands.ShowLoginWindow, () => appViewModel.ShowLoginWindowCommand);
            }

            var calendarShellViewModel = appViewModel.CalendarShellViewModel;
            if (calendarShellViewModel is not null)
            {
                // Calendar bindings use the injected global commands instead of the window
                // commands, and ViewEventInCalendar is bound only when a calendar shell exists.
                CompositeCommandBindings.Bind(this, () => _globalCommands.NewEvent, () => calendarShellViewModel.NewEventCommand);
                CompositeCommandBindings.Bind(this, () => _globalCommands.NewMeeting, () => calendarShellViewModel.NewMeetingCommand);
                CompositeCommandBindings.Bind(this, () => _globalCommands.EditEvents, () => calendarShellViewModel.EditEventsCommand);
                CompositeCommandBindings.Bind(this, () => _globalCommands.DeleteEvents, () => calendarShellViewModel.DeleteEventsCommand);
                CompositeCommandBindings.Bind(this, () => _globalCommands.ProposeNewTimeForEvents, () => calendarShellViewModel.ProposeNewTimeForEventsCommand);
                CompositeCommandBindings.Bind(this, () => _globalCommands.ReplyToEvents, () => calendarShellViewModel.ReplyToEventCommand);
                CompositeCommandBindings.Bind(this, () => _globalCommands.ForwardEvents, () => calendarShellViewModel.ForwardEventsCommand);
                CompositeCommandBindings.Bind(this, () => _globalCommands.ViewEventInCalendar, () => appViewModel.ViewEventInCalendarCommand);
            }

            var contactsShellViewModel = appViewModel.ContactsShellViewModel;
            if (contactsShellViewModel is not null)
            {
                CompositeCommandBindings.Bind(this, () => _globalCommands.ShowAddressBook, () => contactsShellViewModel.ShowAddressbookCommand);
                CompositeCommandBindings.Bind(this, () => _globalCommands.NewContact, () => contactsShellViewModel.NewItemCommand);
                CompositeCommandBindings.Bind(this, () => _globalCommands.NewContactGroup, () => contactsShellViewModel.NewGroupCommand);
            }
        }

        public ILogger Logger { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string propertyName = null)
        {
            this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void OnFolderFocusShift(object sender, RoutedEventArgs routedEventArgs)
        {
            // Queued on the dispatcher, so the focus change runs after the current event handling
            // returns.
            Dispatcher.InvokeAsync(() =>
            {
                // The mail list is refocused only when the hosting window is active; a missing or
                // inactive window skips this step.
                if (Window.GetWindow(this)?.IsActive == true)
                {
                    var messagesListView = this.FindChild<MailListView>("mailMessages");
                    messagesListView?.FocusSelectedItem(true);
                }

                // An event flagged ForceFocusSelected also focuses the selected item in
                // MailMessagesListView, whether or not the window is active.
                if (routedEventArgs is FolderFocusShiftEventArgs { ForceFocusSelected: true })
                {
                    this.FindChild<EmailListView>("MailMessagesListView")?.FocusSelectedItem(true);
                }
            });
        }

        private void OnMessagesCopied(object sender, RoutedEventArgs e)
        {
            Dispatcher.InvokeAsync(() =>
            {
                MailFoldersTreeView treeView = this.FindChild<MailFoldersTreeView>("FoldersTreeView");
                treeView.HandleMessagesCopied();
            });
        }

        /// <summary>
        /// Walks up the visual tree one parent at a time and returns the nearest ancestor of type
        /// T, or null on reaching the root without a match.
        /// </summary>
        private T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            if (parentObject == null) return null;

            T parent = parentObject as T;

            if (parent != null)
            {
                return parent;
            }

            return this.FindParent<T>(parentObject);
        }

        internal void LoadLayoutSettings()
        {
            var vm = this.DataContext;

            // Makes mainLayoutPanel recompute its size on the next layout pass.
            mainLayoutPanel.InvalidateMeasure();
        }
    }
}
