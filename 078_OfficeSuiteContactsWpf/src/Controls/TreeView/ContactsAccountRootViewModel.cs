/*
 * Root node of a contacts account in the tree, named after the account's display name. It builds
 * child folder view models through an injected factory and copies each folder's stored checked
 * state onto them. It follows the account's network status, offline reason and online flag through
 * weak event handlers, so the subscription does not keep the root alive. ConnectionStatus holds
 * the localized offline text whenever the network status is not Online, and is empty otherwise.
 */
using System;
using System.Windows;
using OfficeSuite.Contacts.Core;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;
using OfficeSuite.Localization.Resources;

namespace OfficeSuite.Contacts.Wpf.Controls.TreeView;

public class ContactsAccountRootViewModel : ContactsAccountItemViewModel, IAccountRootNodeViewModel
{
    /// <summary>
    /// Factory arguments are the account, the folder, and whether the new child reports to the tree
    /// observer.
    /// </summary>
    private readonly Func<IContactsAccount, Folder, bool, ContactsFolderViewModel> contactsFolderViewModelFactory;

    private string connectionStatus;
    private string connectionStatusOffline;
    private string connectionStatusConnecting;

    public ContactsAccountRootViewModel(ILogger logger, IContactsApplication application,
        IContactsAccount contactsAccount,
        Folder folder,
        System.IObserver<OfficeSuite.Organizer.Wpf.Controls.TreeView.TreeEventArgs> treeObserver,
        bool isObserverEnabled,
        Func<IContactsAccount, Folder, bool, ContactsFolderViewModel> contactsFolderViewModelFactory) : base(logger,
        application,
        contactsAccount, 
        treeObserver,
        isObserverEnabled, 
        folder)
    {
        this.Name = contactsAccount.DisplayName;
        this.contactsFolderViewModelFactory = contactsFolderViewModelFactory;
        // The localized texts are read once, at construction.
        connectionStatusOffline = OfficeStrings.OSM_ConnectionStatusOffline;
        connectionStatusConnecting = OfficeStrings.OSM_ConnectionStatusConnecting;

        // WeakEventManager holds the handlers weakly, so the root can be collected while the
        // account lives on. No handler is removed in this class.
        WeakEventManager<IAccount, EventArgs>.AddHandler(this.Account, nameof(Organizer.Core.IAccount.NetworkStatusChanged),
            this.OnAccountNetworkStatusChanged);
        WeakEventManager<IAccount, EventArgs>.AddHandler(this.Account, nameof(Organizer.Core.IAccount.OfflineReasonChanged),
            this.OnOfflineReasonChanged);
        WeakEventManager<IAccount, EventArgs>.AddHandler(this.Account, nameof(Organizer.Core.IAccount.IsOnlineChanged),
            this.OnIsOnlineChanged);
        // Sets the initial status before any event arrives.
        this.UpdateStatus();
    }

    public override bool IsEditable => false;

    public override bool IsDeletable => true;

    /// <summary>
    /// The root always reports itself as local and ignores sets, which makes CanHaveChildren true
    /// for every root.
    /// </summary>
    public override bool IsLocal
    {
        get => true;
        protected set
        {
        }
    }
    protected override AccountItemViewModel CreateChild(ILogger logger,
        OfficeSuite.Organizer.Core.IApplication application, IAccount account,
        OfficeSuite.Organizer.Common.Interfaces.IFolder folder)
    {
        // Children inherit this root's observer flag, and their check state comes from the stored
        // folder.
        var vm = this.contactsFolderViewModelFactory(this.ContactsAccount, folder as Folder, this.isTreeObserverEnabled);
        vm.IsChecked = folder.IsChecked;
        return vm;
    }

    public string ConnectionStatus
    {
        get => this.connectionStatus;
        set
        {
            // Change notification is raised only on a real change, so repeated offline events do
            // not notify again.
            if (value != connectionStatus)
            {
                connectionStatus = value;
                RaisePropertyChanged(nameof(ConnectionStatus));
            }
        }
    }

    public bool IsOnline
    {
        get => this.Account.IsOnline;
    }

    public OfflineReason AccountOfflineReason => this.Account.OfflineReason;
    
    private void OnAccountNetworkStatusChanged(object? sender, EventArgs e)
    {
        this.UpdateStatus();
    }

    private void UpdateStatus()
    {
        // Any status other than Online, including connecting, shows the offline text.
        if (this.Account.NetworkStatus != Organizer.Common.NetworkStatus.Online)
        {
            this.ConnectionStatus = connectionStatusOffline;
        }
        else
        {
            this.ConnectionStatus = string.Empty;
        }
    }

    private void OnOfflineReasonChanged(object sender, EventArgs e)
    {
        this.RaisePropertyChanged(nameof(AccountOfflineReason));
    }

    private void OnIsOnlineChanged(object sender, EventArgs e)
    {
        this.UpdateStatus();
        // IsOnline has no backing field, so raising the notification makes bindings re-read
        // Account.IsOnline.
        this.RaisePropertyChanged(nameof(IsOnline));
    }

    /// <summary>
    /// Overrides the base sync of this node's Id with nothing, so the root starts no folder sync.
    /// </summary>
    protected override void ExecuteCommandQueue()
    {
    }
}
