/*
 * Builds the account tree for accounts of type TAccount. The factory gives each account an
 * AccountItemsDataSource, and that source's root node becomes a child of the shared Root. LoadData
 * adds the existing non-temporary accounts and then opens the gate for application add and
 * reposition events, which keep the tree in step. Removals are handled even before loading.
 * Application events arrive through weak event managers, and tree changes go to TreeObserver while
 * IsObserverEnabled is set. Derived classes must implement DataSourceRemoved and may override the
 * added, removed and selection hooks.
 */
using OfficeSuite.Controls.Wpf.SharpTreeView;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Events;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using MiraLor.LockedFeatures;

namespace OfficeSuite.Organizer.Wpf.Controls.TreeView
{
    public abstract class TreeViewDataSource<TAccount> : BindableBase, ITreeViewDataSource where TAccount : class, IAccount
    {
        private readonly ILogger logger;
        protected readonly IApplication application;
        /// <summary>
        /// Turns an account model into its per-account data source, and is called once for each
        /// added account.
        /// </summary>
        private readonly Func<IAccount, AccountItemsDataSource> accountDataSourceFactory;

        /// <summary>
        /// Kept in order of addition rather than display order, which lives only in Root.Children.
        /// </summary>
        protected readonly List<AccountItemsDataSource> accountDataSources = new List<AccountItemsDataSource>();
        private bool isLoaded;
        private AccountItemNode selectedItem;

        protected TreeViewDataSource(
            ILogger logger,
            IApplication application,
            Func<IAccount, AccountItemsDataSource> accountDataSourceFactory,
            IObserver<TreeEventArgs> treeObserver, 
            IUserManager userManager, 
            ILockedFeatureDialogService lockedFeaturesDialogService)
        {
            this.logger = logger;
            this.application = application;
            this.accountDataSourceFactory = accountDataSourceFactory;

            Root = new RootTreeNode(this.logger, userManager, lockedFeaturesDialogService);

            TreeObserver = treeObserver;
            // Copied into each data source when it is created. Later changes therefore reach only
            // data sources added afterwards, plus the RootNodeRemoved notification.
            IsObserverEnabled = true;

            // Events are looked up by name at runtime, so these strings must match the event names
            // on the application type.
            WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, "AccountPositionChanged", Application_AccountPositionChanged);
            WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, "AccountAdded", Application_AccountAdded);
            WeakEventManager<IApplication, AccountEventArgs>.AddHandler(application, "AccountRemoving", Application_AccountRemoving);
            WeakEventManager<IApplication, DefaultAccountChangedEventArgs>.AddHandler(application, "DefaultAccountChanged", Application_DefaultAccountChanged);
        }

        /// <summary>
        /// Set HostState for every account data source.
        /// </summary>
        /// <param name="hostState">Host State</param>
        public void SetHostState(TreeViewHostState hostState)
        {
            // Affects only the data sources present now, and ones added later keep their own
            // state.
            foreach (var dataSource in accountDataSources)
            {
                dataSource.HostState = hostState;
            }
        }

        /// <summary>
        /// Returns all checked account items
        /// </summary>
        public IEnumerable<AccountItemViewModel> GetCheckedItems()
        {
            // Flattens each account's checked nodes, in list order, into a new list, so the result
            // does not follow later check changes.
            return accountDataSources
                .Select(d => d.GetCheckedNodes().Select(x => x.ViewModel))
                .SelectMany(x => x)
                .ToList();
        }

        protected IObserver<TreeEventArgs> TreeObserver { get; }
        public SharpTreeNode Root { get; }
        public bool IsObserverEnabled { get; set; }
        /// <summary>
        /// True only between removing and reinserting a root in UpdateAccountPosition, so listeners
        /// can tell that brief removal from a real one.
        /// </summary>
        public bool IsUpdatingRootPosition { get; private set; }
        public event EventHandler<AccountItemsDataSourceEventArgs> AccountDataSourceLoaded;

        private void Application_AccountPositionChanged(object sender, AccountEventArgs e)
        {
            // Position changes that arrive before LoadData are dropped, because the initial load
            // sets the order.
            if (isLoaded)
            {
                UpdateAccountPosition(e.Account);
            }
        }

        private void Application_DefaultAccountChanged(object sender, DefaultAccountChangedEventArgs e)
        {
            if (isLoaded)
            {
                if (e.PreviousDefaultAccount != null)
                    UpdateAccountPosition(e.Account);
            }
        }

        private void Application_AccountAdded(object sender, AccountEventArgs e)
        {
            if (isLoaded)
            {
                InsertAccount(e.Account);
            }
        }

        private void Application_AccountRemoving(object sender, AccountEventArgs e)
        {
            // Not gated by isLoaded, and accounts the application does not know as TAccount are
            // ignored.
            var account = application.GetAccount<TAccount>(e.Account);
            if (account != null)
            {
                RemoveAccount(account.Account);

                if (IsObserverEnabled)
                {
                    // Reported even when the account had no data source in this tree.
                    TreeObserver.OnNext(new TreeEventArgs() { EventType = TreeEventType.RootNodeRemoved, Data = e.Account });
                }
            }
        }

        private void AddAccount(Account account)
        {
            // A second add of the same account changes nothing and only logs a warning.
            int index = accountDataSources.FindIndex(item => item.Account.Account == account);
            if (index < 0)
            {
                var accountModel = application.GetAccount<TAccount>(account);
                var dataSource = accountDataSourceFactory(accountModel);
                dataSource.IsTreeObserverEnabled = IsObserverEnabled;
                accountDataSources.Add(dataSource);

                // The source is listed and loaded before AccountDataSourceLoaded fires, and its
                // root joins the tree only afterwards. Subscribers therefore see a loaded source
                // that is not yet in the tree.
                dataSource.Load();
                AccountDataSourceLoaded?.Invoke(this, new AccountItemsDataSourceEventArgs { DataSource = dataSource });

                // Appended, so the display order after LoadData follows the order that GetAccounts
                // returns.
                Root.Children.Add(dataSource.Root);

                OnAccountAdded(dataSource);
            }
            else
            {
                logger.LogWarn("Attempt to add account twice to TreeViewDataSource");
            }
        }

        private void InsertAccount(Account account)
        {
            int index = accountDataSources.FindIndex(item => item.Account.Account == account);
            if (index < 0)
            {
                var accountModel = application.GetAccount<TAccount>(account);
                if (accountModel == null)
                {
                    return;
                }
                var dataSource = accountDataSourceFactory(accountModel);
                dataSource.IsTreeObserverEnabled = IsObserverEnabled;
                accountDataSources.Add(dataSource);

                dataSource.Load();
                AccountDataSourceLoaded?.Invoke(this, new AccountItemsDataSourceEventArgs { DataSource = dataSource });

                var inboxIndex = application.GetAccountPosition<TAccount>(account);
                // Placed at the application's position for the account: with children [A, B] and
                // position 1, the result is [A, new, B].
                Root.Children.Insert(inboxIndex, dataSource.Root);

                OnAccountAdded(dataSource);
            }
            else
            {
                logger.LogWarn("Attempt to insert account twice to TreeViewDataSource");
            }
        }

        private void UpdateAccountPosition(Account account)
        {
            int index = accountDataSources.FindIndex(item => item.Account.Account == account);
            if (index >= 0)
            {
                AccountItemsDataSource dataSource = accountDataSources[index];
                var root = (AccountItemNode)dataSource.Root;
                int newIndex = application.GetAccountPosition<TAccount>(account);

                this.IsUpdatingRootPosition = true;

                // The new index applies after the removal: moving A of [A, B, C] to position 2
                // gives [B, C] and then [B, C, A].
                Root.Children.Remove(root);
                Root.Children.Insert(newIndex, root);

                // The moved root becomes the selected and current node.
                root.IsSelected = true;
                root.IsCurrent = true;

                this.IsUpdatingRootPosition = false;
            }
        }

        private void RemoveAccount(Account account)
        {
            int index = accountDataSources.FindIndex(item => item.Account.Account == account);
            if (index >= 0)
            {
                AccountItemsDataSource dataSource = accountDataSources[index];
                // The root leaves the tree and the list first, so the subclass cleanup and the
                // hook see a source that is already detached.
                Root.Children.Remove(dataSource.Root);
                accountDataSources.Remove(dataSource);
                DataSourceRemoved(dataSource);
                OnAccountRemoved(dataSource);
            }
        }

        /// <summary>
        /// Called for every removed data source after it has left both the tree and the list.
        /// </summary>
        protected abstract void DataSourceRemoved(AccountItemsDataSource dataSource);

        protected virtual void OnAccountRemoved(AccountItemsDataSource dataSource)
        {

        }

        protected virtual void OnAccountAdded(AccountItemsDataSource dataSource)
        {

        }

        public AccountItemNode FindNode(AccountItemViewModel viewModel)
        {
            // Null when the view model's account has no data source in this tree.
            var dataSource = accountDataSources.FirstOrDefault(ads => ads.Account.Account == viewModel.Account.Account);
            var result = dataSource?.FindNode(viewModel.Id);
            return result == null ? null : result;
        }
        /// <summary>
        /// Loads the accounts and creates the tree view
        /// </summary>
        public void LoadData()
        {
            foreach (TAccount account in application.GetAccounts<TAccount>())
            {
                // Temporary accounts are left out of the tree.
                if (!account.IsTemp)
                {
                    AddAccount(account.Account);
                }
            }

            // Set only after every account is added, so from here on application add and
            // reposition events update the tree.
            isLoaded = true;
        }

        public AccountItemNode SelectedItem
        {
            get { return selectedItem; }
            set
            {
                // SetProperty returns true only for a different value, after raising
                // PropertyChanged, so the hook runs only on real changes.
                if (SetProperty(ref selectedItem, value))
                {
                    OnSelectedItemChanged();
                }
            }
        }

        protected virtual void OnSelectedItemChanged()
        {
        }
    }
}
