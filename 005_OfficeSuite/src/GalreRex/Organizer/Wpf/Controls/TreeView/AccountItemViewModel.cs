/*
 * Wraps one account folder as a bindable tree item whose state starts as a copy of the folder and
 * is written back to the account's folder store when it changes. Expanding saves the new state
 * without waiting for it. Checking reloads the folder, saves it through the subclass's
 * UpdateFolder and sends two events to the tree observer. Renaming and creating subfolders go to
 * the folder store and then call the subclass's ExecuteCommandQueue. LoadChildren builds children
 * on request through CreateChild and skips folders the tree does not show.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using Prism.Mvvm;

namespace OfficeSuite.Organizer.Wpf.Controls.TreeView;

public abstract class AccountItemViewModel : BindableBase, IEquatable<AccountItemViewModel>
{
	/// <summary>
	/// Stays false while the constructor assigns IsExpanded, so the value just read from the folder
	/// is not written straight back to the store; it becomes true only as the constructor's last
	/// step.
	/// </summary>
	private bool IsInitialized;
	private string name = string.Empty;
	private FolderFlags folderFlags;
	private bool isExpanded;
	private bool? isChecked;

	public AccountItemViewModel(ILogger logger, IApplication application, IAccount account, IObserver<TreeEventArgs> treeObserver, IFolder folder)
	{
		TreeObserver = treeObserver;
		Application = application;
		Account = account;
		Logger = logger;
		Id = folder.Id;
		IsExpanded = folder.IsExpanded;
		HasChildren = folder.HasSubfolders;
		FolderFlags = folder.FolderFlags;
		IsRoot = folder.IsRoot;
		IsInitialized = true;
	}

	public ulong Id { get; }

	public string Name
	{
		get => name;
		set
		{
			if (value != name)
			{
				name = value;
				RaisePropertyChanged();
			}
		}
	}

	/// <summary>
	/// An Id of 0 marks an item with no stored folder; such items skip the store write-backs in
	/// IsExpanded and IsChecked.
	/// </summary>
	public bool ExistsInDatabase => Id != 0;

	protected virtual bool? DefaultCheckedValue { get; set; }

	protected IObserver<TreeEventArgs> TreeObserver { get; }

	public void Rename(string newName)
	{
		Account.Folders.RenameFolder(Id, newName);
		ExecuteCommandQueue();
	}

	public virtual IFolder CreateSubFolder(string name)
	{
		// Names are compared after ToLower, and folders flagged Recyclebin are ignored, so
		// creating "Work" throws when a visible "work" exists but not when that folder is in the
		// recycle bin.
		if (Account.Folders.GetSubFolders(Id).FirstOrDefault(f => f.Name?.ToLower() == name.ToLower() && !f.FolderFlags.HasFlag(FolderFlags.Recyclebin)) != null)
		{
			throw new DuplicateNameException();
		}

		var newFolderId = Account.Folders.CreateNewFolder(name, Id);
		ExecuteCommandQueue();
		// Reads the new folder back by the id CreateNewFolder returned, after ExecuteCommandQueue
		// has run.
		return Account.Folders.GetFolder(newFolderId);
	}

	public IAccount Account { get; private set; }

	public bool HasChildren { get; set; }

	protected ILogger Logger { get; set; }

	public IApplication Application { get; private set; }

	public bool IsPrimaryAccount => Application.DefaultAccount == Account.Account;

	public FolderFlags FolderFlags
	{
		get => folderFlags;
		set
		{
			if (value != folderFlags)
			{
				folderFlags = value;
				RaisePropertyChanged();
			}
		}
	}

	protected virtual IEnumerable<IFolder> GetSubFolders => Account.Folders.GetSubFolders(Id);

	public virtual IEnumerable<AccountItemViewModel> LoadChildren()
	{
		List<AccountItemViewModel> retVal = new List<AccountItemViewModel>();
		foreach (var subFolder in GetSubFolders)
		{
			if (subFolder != null)
			{
				// Null entries and folders flagged hidden or recycle-bin are dropped; each
				// remaining folder becomes a child made by CreateChild, sharing this item's
				// logger, application and account.
				if (subFolder.ShouldShowInTreeView())
				{
					var newAccountItem = CreateChild(Logger, Application, Account, subFolder);
					retVal.Add(newAccountItem);
				}
			}
		}

		return retVal;
	}

	public virtual bool CanHaveChildren => !IsLocal;

	public abstract bool IsEditable { get; }

	public abstract bool IsDeletable { get; }

	public bool IsRoot { get; set; }

	public abstract bool IsLocal { get; protected set; }

	public bool IsExpanded
	{
		get => isExpanded;
		set
		{
			//only update if value really changed
			if (isExpanded != value)
			{
				isExpanded = value;
				RaisePropertyChanged();
				OnExpanded();
				// Writes back only after construction and only for folders that exist in the
				// store.
				if (IsInitialized && ExistsInDatabase)
				{
					// Copies the field into a local so the update callback saves the value from
					// this change, even if the field changes again before the callback runs.
					bool isExpandedThreadSafe = isExpanded;
					Account.Folders.UpdateFolderAsync(Id, folder =>
					{
						folder.IsExpanded = isExpandedThreadSafe;
					}).Forget(Logger);
				}
			}
		}
	}

	protected virtual void OnExpanded() { }

	public virtual bool? IsChecked
	{
		get => isChecked;
		set
		{
			if (isChecked != value)
			{
				isChecked = value;
				RaisePropertyChanged();
				// Subclasses can return false here to suppress both events; the new value is still
				// stored and PropertyChanged still raised.
				if (GetTreeObserverEnabled())
				{
					if (IsInitialized && ExistsInDatabase)
					{
						// For stored folders the folder is reloaded, updated and announced as
						// CalendarFolderCheckedUpdated first; ItemChecked with this item follows
						// in every case.
						var folder = Account.Folders.GetFolder(Id);
						folder.IsChecked = isChecked;
						UpdateFolder(folder);
						TreeObserver.OnNext(new TreeEventArgs
						{
							Account = Account.Account,
							Data = folder,
							EventType = TreeEventType.CalendarFolderCheckedUpdated,
						});
					}

					TreeObserver.OnNext(new TreeEventArgs { Data = this, EventType = TreeEventType.ItemChecked });
				}
			}
		}
	}

	protected virtual bool GetTreeObserverEnabled() => true;

	protected abstract void UpdateFolder(IFolder folder);

	protected abstract void ExecuteCommandQueue();

	protected abstract AccountItemViewModel CreateChild(ILogger logger, IApplication application, IAccount account, IFolder folder);

	public bool Equals(AccountItemViewModel other)
	{
		// Equal when the account ids and folder ids match; a null other gives false, because the
		// Id comparison with null fails.
		return Account?.Account?.Id == other?.Account?.Account.Id && Id == other?.Id;
	}
}
