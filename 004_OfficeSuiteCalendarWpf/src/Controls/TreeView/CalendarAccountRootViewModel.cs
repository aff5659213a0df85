/*
 * Root node of an account's calendar tree. It names itself after the account, builds child folder
 * nodes through an injected factory, and keeps a connection status text in step with the account's
 * network state. The constructor subscribes to account events weakly, so the account does not keep
 * this node alive. Each event either recomputes the status or raises a property change for bound
 * views. UpdateStatus runs once at construction, so ConnectionStatus is filled before any event
 * arrives.
 */
using System.Windows;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Framework;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;

namespace OfficeSuite.Calendar.Wpf.Controls.TreeView
{
    public class CalendarAccountRootViewModel : CalendarAccountItemViewModel, IAccountRootNodeViewModel
    {
        private readonly Func<ICalendarAccount, Folder, bool, CalendarFolderViewModel> calendarFolderViewModelFactory;
        private string connectionStatus;
        private string connectionStatusOffline;
        private string connectionStatusConnecting;

        public CalendarAccountRootViewModel(
            ILogger logger,
            ICalendarApplication application,
            ICalendarAccount calendarAccount,
            Folder folder,
            IObserver<TreeEventArgs> treeObserver,
            bool isObserverEnabled,
            Func<ICalendarAccount, Folder, bool, CalendarFolderViewModel> calendarFolderViewModelFactory)
            : base(logger, application, calendarAccount, treeObserver, isObserverEnabled, folder)
        {
            // Falls back to the calendar name when the account has no display name.
            Name = calendarAccount.DisplayName ?? calendarAccount.CalendarName;
            this.calendarFolderViewModelFactory = calendarFolderViewModelFactory;
            // Localized status texts are read once here, so UpdateStatus only assigns stored
            // strings.
            connectionStatusOffline = OfficeStrings.OSM_ConnectionStatusOffline;
            connectionStatusConnecting = OfficeStrings.OSM_ConnectionStatusConnecting;

            WeakEventManager<IAccount, EventArgs>.AddHandler(Account, nameof(IAccount.NetworkStatusChanged), OnAccountNetworkStatusChanged);
            WeakEventManager<IAccount, EventArgs>.AddHandler(Account, nameof(IAccount.OfflineReasonChanged), OnOfflineReasonChanged);
            WeakEventManager<IAccount, EventArgs>.AddHandler(Account, nameof(IAccount.IsOnlineChanged), OnIsOnlineChanged);
            UpdateStatus();
        }

        public override bool IsEditable => false;

        public override bool IsDeletable => true;

        /// <summary>
        /// The setter ignores any value, so this node always reports itself as local.
        /// </summary>
        public override bool IsLocal
        {
            get => true;
            protected set { }
        }

        protected override AccountItemViewModel CreateChild(ILogger logger,
                IApplication application,
                IAccount account,
                OfficeSuite.Organizer.Common.Interfaces.IFolder folder)
        {
            // The folder is cast with as, so a folder that is not the storage Folder type reaches
            // the factory as null; the new node then copies the folder's check state.
            var childFolder = calendarFolderViewModelFactory(CalendarAccount, folder as Folder, isTreeObserverEnabled);
            childFolder.IsChecked = folder.IsChecked;
            return childFolder;
        }

        public string ConnectionStatus
        {
            get
            {
                return connectionStatus;
            }
            set
            {
                // Notifying only on a real change means repeated status updates with the same text
                // do not touch bindings.
                if (value != connectionStatus)
                {
                    connectionStatus = value;
                    RaisePropertyChanged(nameof(ConnectionStatus));
                }
            }
        }

        public bool IsOnline
        {
            get => Account.IsOnline;
        }

        public OfflineReason AccountOfflineReason
        {
            get => Account.OfflineReason;
        }

        private void OnAccountNetworkStatusChanged(object sender, EventArgs e)
        {
            UpdateStatus();
        }

        private void UpdateStatus()
        {
            // Any network status other than Online shows the offline text; Online clears the
            // status to an empty string.
            if (Account.NetworkStatus != Organizer.Common.NetworkStatus.Online)
            {
                ConnectionStatus = connectionStatusOffline;
            }
            else
            {
                ConnectionStatus = string.Empty;
            }
        }

        private void OnOfflineReasonChanged(object sender, EventArgs e)
        {
            RaisePropertyChanged(nameof(AccountOfflineReason));
        }

        private void OnIsOnlineChanged(object sender, EventArgs e)
        {
            // IsOnline reads straight through to the account and has no change notification of its
            // own, so the notification is raised here by hand.
            UpdateStatus();
            RaisePropertyChanged(nameof(IsOnline));
        }

        protected override void ExecuteCommandQueue()
        {
        }
    }
}
