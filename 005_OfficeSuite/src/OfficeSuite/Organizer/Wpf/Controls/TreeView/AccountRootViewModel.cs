/*
 * View model for the root node of an account in the folder tree. It shows the account's display
 * name, turns the account state into a localized connection status, and mirrors the account's
 * offline reason. It subscribes to the account's events through WeakEventManager, so the account's
 * events don't hold this view model alive. Creating children and updating folders go to the
 * factory and action passed to the constructor. The root is neither editable nor deletable,
 * reports itself as local, and its command queue does nothing.
 */
using MiraLor.Localization;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.EventArguments;
using OfficeSuite.Organizer.Core.Enums;
using System;
using OfficeSuite.Organizer.Storage.Entities;
using System.Windows;
using System.Reactive.Subjects;

namespace OfficeSuite.Organizer.Wpf.Controls.TreeView
{
	public class AccountRootViewModel : AccountItemViewModel
	{
		private readonly ILocalization localization;
		private readonly IAccount mailAccount;
		private readonly Func<FolderBase, AccountItemViewModel> createChildFactory;
		private readonly Action<FolderBase> updateFolder;
		private string connectionStatus;
		private string connectionStatusOffline;
		private string connectionStatusConnecting;
		private OfflineReason accountOfflineReason;

		public AccountRootViewModel(ILogger logger, IApplication application, IAccount mailAccount, ILocalization localization,
			IObserver<TreeEventArgs> treeObserver, FolderBase folder, Func<FolderBase, AccountItemViewModel> createChildFactory, Action<FolderBase> updateFolder)
			: base(logger, application, mailAccount, treeObserver, folder)
		{
			Name = mailAccount.DisplayName;
			this.mailAccount = mailAccount;
			this.localization = localization;
			this.createChildFactory = createChildFactory;
			// The localized strings are looked up once, here; a later lookup would need a new
			// instance.
			this.connectionStatusOffline = localization.Localize("OSM_ConnectionStatusOffline");
			this.connectionStatusConnecting = localization.Localize("OSM_ConnectionStatusConnecting");
			// Initial state and offline reason are read from the account before the event handlers
			// are attached.
			AccountOfflineReason = mailAccount.OfflineReason;
			UpdateStatus(mailAccount.State);
			WeakEventManager<IAccount, AccountStateChangedEventArgs>.AddHandler(mailAccount, nameof(IAccount.StateChanged), OnAccountStateChanged);
			WeakEventManager<IAccount, EventArgs>.AddHandler(mailAccount, nameof(IAccount.OfflineReasonChanged), OnOfflineReasonChanged);
			this.updateFolder = updateFolder;
		}

		/// <summary>
		/// Raises PropertyChanged only when the text actually changes.
		/// </summary>
		public string ConnectionStatus
		{
			get => this.connectionStatus;

			set
			{
				if (value != connectionStatus)
				{
					this.connectionStatus = value;
					RaisePropertyChanged(nameof(ConnectionStatus));
				}
			}
		}

		/// <summary>
		/// Read live from the account, which is why OnAccountStateChanged raises a change for it.
		/// </summary>
		public AccountState AccountState => mailAccount.State;

		public OfflineReason AccountOfflineReason
		{
			get => accountOfflineReason;

			set
			{
				if (accountOfflineReason != value)
				{
					accountOfflineReason = value;
					RaisePropertyChanged(nameof(AccountOfflineReason));
				}
			}
		}
		private void OnAccountStateChanged(object sender, AccountStateChangedEventArgs e)
		{
			UpdateStatus(e.State);

			RaisePropertyChanged(nameof(AccountState));
		}

		/// <summary>
		/// Only Offline yields text; Connecting falls through to default and, like every other
		/// state, gives an empty status.
		/// </summary>
		private void UpdateStatus(AccountState state)
		{
			switch (state)
			{
				case AccountState.Offline:
					ConnectionStatus = connectionStatusOffline;
					break;
				case AccountState.Connecting:
				default:
					ConnectionStatus = string.Empty;
					break;
			}
		}

		private void OnOfflineReasonChanged(object sender, EventArgs e)
		{
			AccountOfflineReason = this.mailAccount.OfflineReason;
		}

		protected override AccountItemViewModel CreateChild(ILogger logger, IApplication application, IAccount account, FolderBase folder)
		{
			return createChildFactory.Invoke(folder);
		}

		protected override void UpdateFolder(FolderBase folder)
		{
			updateFolder.Invoke(folder);
		}

		protected override void ExecuteCommandQueue()
		{
		}

		public override bool IsEditable
		{
			get
			{
				return false;
			}
		}

		public override bool IsDeletable => false;

		public override bool IsLocal
		{
			get => true;

			// The setter ignores assignments, so IsLocal stays true.
			protected set
			{
			}
		}
	}
}
