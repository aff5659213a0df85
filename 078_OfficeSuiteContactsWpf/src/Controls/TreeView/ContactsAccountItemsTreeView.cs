/*
 * Tree view for contacts accounts that keeps a two-way bindable CheckedItems collection in step
 * with the check state of its nodes. It listens to tree events from the contacts observable
 * obtained from the service locator. OnTreeEvent dispatches each event type: check changes add or
 * remove items and push the parent's state down the subtree, and removing an account root or a
 * folder prunes CheckedItems. A paste copies a folder node while the host state is set, and a
 * permanent delete writes the user's confirmation back into the event args. OnLoaded rebuilds
 * CheckedItems from the data source when the two differ, then binds window commands to the tree's
 * folder commands.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.Commands;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;
using CommonServiceLocator;
using OfficeSuite.Contacts.Wpf.Extensions;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Controls.Wpf.SharpTreeView;

namespace OfficeSuite.Contacts.Wpf.Controls.TreeView;

public class ContactsAccountItemsTreeView : AccountItemsTreeView
{
    /// <summary>
    /// Defaults to true through its metadata.
    /// </summary>
    public bool IsCheckEnabled
    {
        get => (bool)GetValue(IsCheckEnabledProperty);
        set => SetValue(IsCheckEnabledProperty, value);
    }

    /// <summary>
    /// The default collection in the metadata is one instance shared by every tree, so the
    /// constructor gives each tree its own and OnLoaded replaces it when the data source disagrees.
    /// </summary>
    public static readonly DependencyProperty CheckedItemsProperty =
        DependencyProperty.Register(nameof(CheckedItems), typeof(ObservableCollection<AccountItemViewModel>),
            typeof(ContactsAccountItemsTreeView), new FrameworkPropertyMetadata(
                new ObservableCollection<AccountItemViewModel>(),
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

    public static readonly DependencyProperty IsCheckEnabledProperty =
        DependencyProperty.Register(nameof(IsCheckEnabled), typeof(bool),
            typeof(ContactsAccountItemsTreeView), new PropertyMetadata(true));

    public ContactsAccountItemsTreeView() : base(
        ServiceLocator.Current.GetInstance<IObservable<OfficeSuite.Organizer.Wpf.Controls.TreeView.TreeEventArgs>>(
            AccountType.Contacts
                .ToString()),
        ServiceLocator.Current.GetInstance<ILayoutSettings>(),
        MainLayoutType.Contacts)
    {
        // SetCurrentValue replaces the shared default instance without removing any binding set on
        // the property.
        SetCurrentValue(CheckedItemsProperty, new ObservableCollection<AccountItemViewModel>());
    }

    public ObservableCollection<AccountItemViewModel> CheckedItems
    {
        get => (ObservableCollection<AccountItemViewModel>)GetValue(CheckedItemsProperty);
        set => SetValue(CheckedItemsProperty, value);
    }

    /// <summary>
    /// Raised for each view model whose check state this tree adds, removes or pushes down to
    /// children.
    /// </summary>
    public event Action<ContactsAccountItemEventArgs> ItemCheckChanged;

    private void HandleItemChecked(OfficeSuite.Organizer.Wpf.Controls.TreeView.TreeEventArgs args)
    {
        // Event data that is not a contacts item view model is ignored.
        if (args.Data is ContactsAccountItemViewModel contactsViewModel)
        {
            // The Equals check stops an item that is reported checked twice from being added
            // twice.
            if (contactsViewModel.IsChecked == true &&
                !CheckedItems.Any(c => c.Equals(contactsViewModel)))
            {
                CheckedItems.Add(contactsViewModel);
                this.ItemCheckChanged?.Invoke(new ContactsAccountItemEventArgs(contactsViewModel));
            }
            else if (contactsViewModel.IsChecked == false)
            {
                // The guard on the add branch keeps at most one equal entry, which SingleOrDefault
                // relies on.
                var checkedVM = CheckedItems.SingleOrDefault(c => c.Equals(contactsViewModel));
                if (checkedVM != null)
                {
                    CheckedItems.Remove(checkedVM);
                    this.ItemCheckChanged?.Invoke(new ContactsAccountItemEventArgs(contactsViewModel));
                }
            }

            // Runs even when CheckedItems did not change, so children always follow the parent's
            // checked or unchecked state. An indeterminate parent leaves its children as they are.
            if (contactsViewModel.IsChecked != null)
            {
                HandleCheckForChildItems(contactsViewModel);
            }
        }
    }

    /// <summary>
    /// Searches the subtree of each top-level node for parentViewModel's node and stops at the
    /// first subtree where it is found. The list from GetSubViewModels begins with the parent
    /// itself, so the parent is assigned its own state and gets an event too. After that, every
    /// descendant follows in depth-first order. For example, parent A with children B and C, where
    /// B holds D, yields A, B, D, C.
    /// </summary>
    private void HandleCheckForChildItems(ContactsAccountItemViewModel parentViewModel)
    {
        if (Root != null)
        {
            foreach (var child in Root.Children)
            {
                var parentNode = GetNodeFromViewModel(child as ContactsAccountItemNode, parentViewModel);
                var childVms = GetSubViewModels(parentNode);
                if (childVms.Any())
                {
                    foreach (var childVm in childVms)
                    {
                        // Only true or false reaches this point, because an indeterminate parent
                        // is filtered out before the call.
                        childVm.IsChecked = parentViewModel.IsChecked;
                        this.ItemCheckChanged?.Invoke(new ContactsAccountItemEventArgs(childVm));
                    }

                    return;
                }
            }
        }
    }

    private void HandleRootRemoved(OfficeSuite.Organizer.Wpf.Controls.TreeView.TreeEventArgs args)
    {
        // Data is cast to the removed Account, and every checked item whose account Id matches is
        // removed. ToList takes a snapshot so that removing items does not change the sequence
        // being enumerated.
        var account = args.Data as Account;
        var checkedItemsFromRemovedAccount = CheckedItems.Where(vm => vm.Account.Account.Id == account.Id).ToList();
        foreach (var item in checkedItemsFromRemovedAccount)
        {
            CheckedItems.Remove(item);
        }
    }

    /// <summary>
    /// Depth-first search that matches on the account reference and the folder Id, and returns the
    /// first match or null.
    /// </summary>
    private ContactsAccountItemNode GetNodeFromViewModel(ContactsAccountItemNode currentNode,
        ContactsAccountItemViewModel parentViewModel)
    {
        if (currentNode?.ViewModel?.Account == parentViewModel.Account && currentNode.ViewModel.Id == parentViewModel.Id)
        {
            return currentNode;
        }

        foreach (var childNode in currentNode?.Children.Cast<ContactsAccountItemNode>())
        {
            var node = GetNodeFromViewModel(childNode, parentViewModel);
            if (node != null)
            {
                return node;
            }
        }

        return null;
    }

    /// <summary>
    /// Pre-order flattening: the node's own view model comes first, then the subtree of each child
    /// in turn.
    /// </summary>
    private IEnumerable<ContactsAccountItemViewModel> GetSubViewModels(ContactsAccountItemNode parentNode)
    {
        if (parentNode == null)
        {
            return Enumerable.Empty<ContactsAccountItemViewModel>();
        }

        var childViewModels = new List<ContactsAccountItemViewModel> { parentNode.ViewModel };
        foreach (var childNode in parentNode?.Children.Cast<ContactsAccountItemNode>())
        {
            childViewModels.AddRange(GetSubViewModels(childNode));
        }

        return childViewModels;
    }

    /// <summary>
    /// Same pre-order walk as GetSubViewModels, but it returns the nodes themselves, starting with
    /// parentNode.
    /// </summary>
    private IEnumerable<ContactsAccountItemNode> GetChildNodes(ContactsAccountItemNode parentNode)
    {
        if (parentNode == null)
        {
            return Enumerable.Empty<ContactsAccountItemNode>();
        }

        var childNodes = new List<ContactsAccountItemNode> { parentNode };
        foreach (var childNode in parentNode?.Children.Cast<ContactsAccountItemNode>())
        {
            childNodes.AddRange(GetChildNodes(childNode));
        }

        return childNodes;
    }

    /// <summary>
    /// Data that is not ContactsPasteData is ignored. The source node is found by account guid and
    /// folder id. If it is not found, sourceNode is null and PasteNode still runs with the folder
    /// name.
    /// </summary>
    private void HandleItemPasted(OfficeSuite.Organizer.Wpf.Controls.TreeView.TreeEventArgs args)
    {
        var pasteDataStructure = args.Data as ContactsPasteData;
        if (pasteDataStructure != null)
        {
            var sourceNode =
                GetAccountItemNode(pasteDataStructure.SourceNodeData.AccountGuid,
                    pasteDataStructure.SourceNodeData.FolderId);

            // A folder that has subfolders can only be pasted into a local account. Otherwise an
            // error dialog ends the paste.
            if (sourceNode != null && sourceNode.HasChildren && !pasteDataStructure.TargetNode.ViewModel.Account.IsLocal)
            {
                ShowErrorDialog(OfficeStrings.OSM_CannotCopyNestedContactsFolderMessage,
                    OfficeStrings.OSM_CannotCopyNestedContactsFolderTitle);
                return;
            }

            pasteDataStructure.TargetNode.PasteNode(sourceNode, pasteDataStructure.SourceNodeData.FolderName);
        }
    }

    /// <summary>
    /// Tries each top-level node in turn and returns the first node whose subtree contains the
    /// account guid and folder id.
    /// </summary>
    private ContactsAccountItemNode GetAccountItemNode(string accountGuid, ulong folderId)
    {
        foreach (SharpTreeNode childNode in Root?.Children)
        {
            var accountItemNode = GetAccountItemNode(childNode, accountGuid, folderId);
            if (accountItemNode != null)
            {
                return accountItemNode;
            }
        }

        return null;
    }

    private void ShowCopiedContactsMissingMessage(string contactsFolderNameName)
    {
        ShowErrorDialog(OfficeStrings.OSM_CopiedContactsFolderMissingMessage,
            OfficeStrings.OSM_CopiedContactsFolderMissingTitle);
    }

    private ContactsAccountItemNode GetAccountItemNode(SharpTreeNode node, string accountGuid, ulong folderId)
    {
        var accountItemNode = node as ContactsAccountItemNode;
        // A node matches when both its account's Guid and its folder Id equal the requested ones.
        if (accountItemNode?.ViewModel?.Account?.Account?.Guid == accountGuid &&
            accountItemNode?.ViewModel?.Id == folderId)
        {
            return accountItemNode;
        }

        foreach (ContactsAccountItemNode childNode in accountItemNode?.Children as IEnumerable<SharpTreeNode>)
        {
            var accountItemNodeResult = GetAccountItemNode(childNode, accountGuid, folderId);
            if (accountItemNodeResult != null)
            {
                return accountItemNodeResult;
            }
        }

        return null;
    }

    private void HandleCopiedContactsNotFound(OfficeSuite.Organizer.Wpf.Controls.TreeView.TreeEventArgs args)
    {
        // The string form of Data is passed along, but the dialog text comes from fixed resources.
        var contactsFolderName = args.Data?.ToString();
        this.ShowCopiedContactsMissingMessage(contactsFolderName);
    }

    /// <summary>
    /// Only nodes whose view model is a ContactsFolderViewModel are handled. GetChildNodes includes
    /// the deleted folder itself, so the list holds it and then every descendant folder. Any
    /// checked item whose key matches one of them is removed.
    /// </summary>
    private void HandleContactsFolderRemoved(OfficeSuite.Organizer.Wpf.Controls.TreeView.TreeEventArgs args)
    {
        var folderNodeToDelete = args.Data as ContactsAccountItemNode;
        if ((folderNodeToDelete?.ViewModel as ContactsFolderViewModel) is not { } contactsFolderVM)
        {
            return;
        }

        var contacsFolderViewModels = new List<ContactsFolderViewModel> { contactsFolderVM };
        var childNodes = this.GetChildNodes(folderNodeToDelete);
        contacsFolderViewModels.AddRange(childNodes.Select(c => c.ViewModel as ContactsFolderViewModel));
        // The key is built from Id and account Guid. For example, Id 7 under guid g gives "7-g-7",
        // and the same format is rebuilt for each folder below.
        var checkedItems = this.CheckedItems.ToDictionary(k => $"{k.Id}-{k.Account.Account.Guid}-{k.Id}");
        foreach (var contactsVM in contacsFolderViewModels)
        {
            var key = $"{contactsVM.Id}-{contactsVM.Account.Account.Guid}-{contactsVM.Id}";
            if (checkedItems.ContainsKey(key))
            {
                this.CheckedItems.Remove(checkedItems[key]);
            }
        }
    }

    protected override void OnTreeEvent(OfficeSuite.Organizer.Wpf.Controls.TreeView.TreeEventArgs args)
    {
        switch (args.EventType)
        {
            case OfficeSuite.Organizer.Wpf.Controls.TreeView.TreeEventType.ItemChecked:
                this.HandleItemChecked(args);
                break;
            case OfficeSuite.Organizer.Wpf.Controls.TreeView.TreeEventType.RootNodeRemoved:
                this.HandleRootRemoved(args);
                break;
            case OfficeSuite.Organizer.Wpf.Controls.TreeView.TreeEventType.PasteContactsFolder:
                // The host state marks node creation as in progress for the duration of the paste.
                // The finally block resets it to None even if the paste throws.
                this.TreeViewDataSource.SetHostState(TreeViewHostState.CreatingNewNode);
                try
                {
                    HandleItemPasted(args);
                }
                finally
                {
                    this.TreeViewDataSource.SetHostState(TreeViewHostState.None);
                }

                break;
            case OfficeSuite.Organizer.Wpf.Controls.TreeView.TreeEventType.CopiedContactsFolderNotFound:
                this.HandleCopiedContactsNotFound(args);
                break;
            case OfficeSuite.Organizer.Wpf.Controls.TreeView.TreeEventType.ContactsFolderDeleted:
                this.HandleContactsFolderRemoved(args);
                break;
            case OfficeSuite.Organizer.Wpf.Controls.TreeView.TreeEventType.DeleteContactsFolderPermanently:
                // The user's answer replaces args.Data, so whoever raised the event can read it
                // from the same args object.
                args.Data = this.AskForConfirmation(string.Format(Localization.Resources.OfficeStrings
                    .OSM_DeleteContactsFolder, args.Data as string));

                break;
            default:
                // Any other event type gets the base handling.
                base.OnTreeEvent(args);
                break;
        }
    }

    protected override void SelectDefaultItem(AccountItemsDataSource dataSource)
    {
        // Takes the first checked node whose view model is a folder. If there is none, the data
        // source's root is selected, checked and focused instead.
        var defaultItem = (dataSource as ContactsAccountItemsDataSource)!.GetCheckedNodes()
            .Where(x => x.ViewModel is ContactsFolderViewModel).FirstOrDefault();

        if (defaultItem != null)
        {
            defaultItem.IsSelected = true;
            defaultItem.IsChecked = true;
            this.FocusNode(defaultItem);
        }
        else
        {
            dataSource.Root.IsSelected = true;
            dataSource.Root.IsChecked = true;
            this.FocusNode(dataSource.Root);
        }
    }

    protected override void OnLoaded()
    {
        var items = TreeViewDataSource.GetCheckedItems().ToList();
        // Compares counts and then reference equality (==), so order alone does not force a
        // rebuild. For example, source [A,B] against CheckedItems [B,A] has the same count and
        // every item is found, so the collection is kept.
        if (items.Count != CheckedItems.Count || items.Any(x => CheckedItems.Any(y => x == y) == false))
        {
            // A new collection is assigned rather than the bound one being edited, so the two-way
            // binding receives the new instance.
            CheckedItems = new ObservableCollection<AccountItemViewModel>(items);
        }

        var wnd = WindowCommandsProvider.GetCommands(this);
        if (wnd != null)
        {
            // Clears this tree's earlier command bindings before binding again, so a second load
            // does not bind twice.
            CompositeCommandBindings.Clear(this);
            // The window's New address book runs the tree's NewFolderCommand, which asks its selected node whether it can.
            CompositeCommandBindings.Bind(this, wnd.NewContactsFolder, () => NewFolderCommand, NewFolderCommand);
            CompositeCommandBindings.Bind(this,
                wnd.RenameContactsFolder,
                () => RenameCommand,
                RenameCommand);
        }

        // The base OnLoaded runs only after CheckedItems has been reconciled and the commands
        // bound.
        base.OnLoaded();
    }

    protected override DependencyObject GetContainerForItemOverride()
    {
        // Each item gets a ContactsAccountTreeViewItem as its container, which supplies the shared
        // tree context menu.
        return new ContactsAccountTreeViewItem();
    }

    protected override bool IsItemItsOwnContainerOverride(object item)
    {
        return item is ContactsAccountTreeViewItem;
    }
}
