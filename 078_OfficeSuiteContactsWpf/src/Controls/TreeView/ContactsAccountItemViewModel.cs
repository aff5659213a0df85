/*
 * Tree-node view model shared by the contacts account root and its folder nodes, built on
 * AccountItemViewModel. It holds the account, the parent folder id and the observer flag it was
 * given at construction. Folder creation and updates go through the account's folder store. A
 * foreground client-to-server sync of the affected folder is then started, and its task is handed
 * to Forget with the logger instead of being awaited. Subfolder listings leave out folders whose
 * names count as hidden from the UI.
 */
using System.Linq;
using OfficeSuite.Contacts.Core;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Wpf.Extensions;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.Enums;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;
using OfficeSuite.Organizer.Core.Exceptions;

namespace OfficeSuite.Contacts.Wpf.Controls.TreeView;

public abstract class ContactsAccountItemViewModel : AccountItemViewModel
{
    /// <summary>
    /// New nodes start checked unless a subclass or the base changes this default.
    /// </summary>
    protected override bool? DefaultCheckedValue { get; set; } = true;
    protected bool isTreeObserverEnabled;
    private bool isLocalAccount;

    public bool IsTreeObserverEnabled => this.isTreeObserverEnabled;

    protected ContactsAccountItemViewModel(ILogger logger, IContactsApplication application,
        IContactsAccount contactsAccount,
        System.IObserver<OfficeSuite.Organizer.Wpf.Controls.TreeView.TreeEventArgs> treeObserver,
        bool isTreeObserverEnabled, Folder folder) : base(logger,
        application, contactsAccount,
        treeObserver, folder)
    {
        this.Application = application;
        this.Logger = logger;

        ContactsAccount = contactsAccount;
        ParentFolderId = folder.ParentFolderId;
        this.isTreeObserverEnabled = isTreeObserverEnabled;
        // Copied once from the account, so a later change to the account's IsLocal is not
        // reflected here.
        IsLocalAccount = ContactsAccount.IsLocal;
    }

    public bool IsLocalAccount
    {
        get => this.isLocalAccount;
        set => this.SetProperty(ref isLocalAccount, value);
    }

    public ulong? ParentFolderId { get; set; }

    public override bool CanHaveChildren
    {
        // A node may hold children if it is the root, reports itself local, or belongs to a local
        // account.
        get => this.IsRoot || this.IsLocal || this.IsLocalAccount;
    }

    public IContactsAccount ContactsAccount { get; private set; }

    public IContactsApplication Application { get; private set; }

    protected override bool GetTreeObserverEnabled()
    {
        return this.isTreeObserverEnabled;
    }

    /// <summary>
    /// The folder is created under this node's Id. The method returns the folder re-read from the
    /// store by its new Id, not the entity that was just created.
    /// </summary>
    private Folder CreateSubFolder(string name, bool sync)
    {
        var folder = this.ContactsAccount.Folders.CreateNewFolderEntity(name, this.Id);
        if (sync)
        {
            ContactsAccount.Commands.ExecuteSyncFolderClientToServerAsync(folder.Id, ExecutionPriority.Foreground).Forget(Logger);
        }

        return this.ContactsAccount.Folders.GetFolder(folder.Id);
    }

    /// <summary>
    /// Names are compared case-insensitively through ToLower, so "Work" matches "WORK". Folders
    /// with a null name never match.
    /// </summary>
    private bool HasSubFolderWithSameName(string name)
    {
        return base.Account.Folders.GetSubFolders(this.Id)
            .Any(f => f.Name?.ToLower() == name.ToLower() && f.ParentFolderId == this.Id);
    }

    protected Folder GetFolder()
    {
        return this.ContactsAccount.Folders.GetFolder(this.Id);
    }

    protected override void UpdateFolder(IFolder folder)
    {
        // A sync is started only when the store reports that the update succeeded.
        if (this.ContactsAccount.Folders.UpdateFolder(folder as Folder))
        {
            ContactsAccount.Commands.ExecuteSyncFolderClientToServerAsync(folder.Id, ExecutionPriority.Foreground).Forget(Logger);
        }
    }

    public override IFolder CreateSubFolder(string name)
    {
        // Both public creation paths throw before touching storage when the account does not allow
        // folder changes.
        if (!ContactsAccount.CanManipulateFolders)
        {
            throw new UnsupportedServerOperationException();
        }

        // Folders created interactively are always synced to the server.
        return CreateSubFolder(name, true);
    }

    public Folder CreateContactsFolder(string name, bool sync)
    {
        if (!ContactsAccount.CanManipulateFolders)
        {
            throw new UnsupportedServerOperationException();
        }

        return CreateSubFolder(name, sync);
    }

    protected override void ExecuteCommandQueue()
    {
        ContactsAccount.Commands.ExecuteSyncFolderClientToServerAsync(Id, ExecutionPriority.Foreground);
    }

    protected override System.Collections.Generic.IEnumerable<IFolder> GetSubFolders
    {
        // Hidden-from-UI folders are dropped on top of whatever the base listing returns.
        get => base.GetSubFolders.Where(f => !f.Name.IsHiddenFromUiFolderName());
    }
}
