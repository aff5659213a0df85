/*
 * Tracks which contacts folder is selected in the folder tree and opens it in its account. The
 * tree data source comes from the factory for the contacts account type, and its selected item
 * flows one way into SelectedItem. Each change of SelectedItem records a non-null value as
 * LastSelectedFolder and starts opening the folder in the background, logging any failure. When an
 * account is being removed, its folder-created handler is detached and a remembered folder from
 * that account is forgotten.
 */
using OfficeSuite.Contacts.Core;
using OfficeSuite.Contacts.Wpf.Controls.TreeView;
using OfficeSuite.Framework;
using OfficeSuite.Framework.Wpf.Bindings;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;
using Prism.Mvvm;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System;
using System.Threading.Tasks;
using System.Windows;

namespace OfficeSuite.Contacts.Wpf.ViewModels;

public class ContactsFoldersViewModel : BindableBase
{
	private readonly IContactsApplication application;

	private readonly ILogger logger;

	/// <summary>
	/// Keeps the bindings created in the constructor referenced by this view-model.
	/// </summary>
	private readonly List<IBinding> bindings = new();

	private ObservableCollection<AccountItemViewModel> checkedContactsAccountItems;

	private ContactsAccountItemViewModel selectedItem;

	private ContactsAccountItemViewModel lastSelectedFolder;

	public ITreeViewDataSource DataSource { get; }

	public ObservableCollection<AccountItemViewModel> CheckedContactsAccountItems
	{
		get { return checkedContactsAccountItems; }
		set { SetProperty(ref checkedContactsAccountItems, value); }
	}

	public ContactsAccountItemViewModel SelectedItem
	{
		get { return selectedItem; }
		set
		{
			// SetProperty returns false when the value equals the current item, so re-selecting
			// the same folder neither reopens it nor raises a change.
			if (SetProperty(ref selectedItem, value))
			{
				// A selected item is remembered as the last selected folder.
				if (value != null)
				{
					LastSelectedFolder = value;
				}

				// This also runs for null; OpenFolderAsync then does nothing.
				OpenFolder(value);
			}
		}
	}

	public ContactsAccountItemViewModel LastSelectedFolder
	{
		get { return lastSelectedFolder; }
		set { SetProperty(ref lastSelectedFolder, value); }
	}

	public ContactsFoldersViewModel(IContactsApplication application, ILogger logger, Func<AccountType, ITreeViewDataSource> treeViewDataSourceFactory)
	{
		this.logger = logger;
		DataSource = treeViewDataSourceFactory(AccountType.Contacts);
		this.application = application;
		// The factory must return a ContactsTreeViewDataSource for contacts; with any other type
		// this cast gives null and the binding call below throws.
		ContactsTreeViewDataSource contactsTreeViewDataSource = DataSource as ContactsTreeViewDataSource;
		// One-way: the tree's selection drives SelectedItem, and setting SelectedItem in
		// code does not move the tree.
		bindings.Add(contactsTreeViewDataSource.BindProperty(p => p.SelectedContactsAccountItemViewModel)
			.ToProperty(this, p => p.SelectedItem, OfficeSuite.Framework.Wpf.Bindings.Mode.OneWay));
		// WeakEventManager keeps the application from holding this view-model alive through the
		// subscription.
		WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, nameof(IApplication.AccountRemoving), Application_AccountRemoving);
	}

	/// <summary>
	/// The caller is not blocked or awaited. Only a faulted task reaches the continuation, which
	/// logs its AggregateException.
	/// </summary>
	private void OpenFolder(ContactsAccountItemViewModel accountItem)
	{
		OpenFolderAsync(accountItem)
			.ContinueWith(t =>
			{
				logger.LogError(t.Exception);
			},
			TaskContinuationOptions.OnlyOnFaulted);
	}

	private async Task OpenFolderAsync(ContactsAccountItemViewModel accountItem)
	{
		if (accountItem != null)
		{
			// Account?.Account passes null when the item has no account; a null result skips
			// opening.
			IContactsAccount contactsAccount = application.GetAccount<IContactsAccount>(accountItem.Account?.Account);
			if (contactsAccount != null)
			{
				await contactsAccount.OpenFolder(accountItem.Id);
			}
		}
	}

	public ContactsAccountItemViewModel GetFolder(Account account, ulong folderId)
	{
		return (DataSource as ContactsTreeViewDataSource).GetFolder(account, folderId);
	}

	public ContactsFolderViewModel GetFirstCheckedFolder(Account account)
	{
		return (DataSource as ContactsTreeViewDataSource).GetFirstCheckedFolder(account);
	}

	/// <summary>
	/// Selecting through SelectedItem also records the folder and opens it. This returns false and
	/// leaves the selection as it was when the account has no checked folder.
	/// </summary>
	public bool TrySelectFirstCheckedFolder(Account account)
	{
		bool result = false;
		ContactsFolderViewModel viewModel = GetFirstCheckedFolder(account);
		if (viewModel != null)
		{
			SelectedItem = viewModel;
			result = true;
		}
		return result;
	}

	public ContactsAccountItemViewModel GetRoot(Account account)
	{
		return (DataSource as ContactsTreeViewDataSource).GetRoot(account);
	}

	/// <summary>
	/// Same pattern as TrySelectFirstCheckedFolder, using the account's root node instead.
	/// </summary>
	public bool TrySelectRoot(Account account)
	{
		bool result = false;
		ContactsAccountItemViewModel viewModel = GetRoot(account);
		if (viewModel != null)
		{
			SelectedItem = viewModel;
			result = true;
		}
		return result;
	}

	private void Application_AccountRemoving(object sender, AccountEventArgs e)
	{
		IContactsAccount account = application.GetAccount<IContactsAccount>(e.Account);
		if (account != null)
		{
			WeakEventManager<IAccount, FolderCreated<Organizer.Common.Interfaces.IFolder>>.RemoveHandler(account, nameof(IAccount.FolderCreated), ContactsAccount_FolderCreated);
		}
		// If no folder is remembered, the right side is null.
		if (e.Account == LastSelectedFolder?.Account?.Account)
		{
			LastSelectedFolder = null;
		}
	}

	private void ContactsAccount_FolderCreated(object sender, FolderCreated<Organizer.Common.Interfaces.IFolder> e)
	{
		// The new folder is selected only while the remembered folder is an account root; a null
		// LastSelectedFolder counts as false.
		if (LastSelectedFolder?.IsRoot ?? false)
		{
			// The sender must be a contacts account so the folder can be looked up in that
			// account's tree, and the folder must pass CanManipulate.
			if (e.Folder is Storage.Entities.Folder folder && folder.CanManipulate() && sender is IContactsAccount contactsAccount)
			{
				ContactsAccountItemViewModel folderViewModel = GetFolder(contactsAccount.Account, folder.Id);
				// GetFolder gives null when the tree has no node for this folder, and the current
				// selection then stays.
				if (folderViewModel != null)
				{
					SelectedItem = folderViewModel;
				}
			}
		}
	}
}
