/*
 * Calendar tree data source. Each account's nodes live in its own CalendarAccountItemsDataSource,
 * and the lookups here first pick the data source whose account matches, then search inside it.
 * Calendar data sources are disposed when they are removed. The class reports whether an account's
 * node is being replaced. It exposes the selected node's view model as
 * SelectedCalendarAccountItemViewModel and keeps that in step both ways: a selection change raises
 * its notification, and setting it expands the node's ancestors and selects the matching node, or
 * falls back to the first account's root.
 */
using OfficeSuite.Calendar.Core;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;

namespace OfficeSuite.Calendar.Wpf.Controls.TreeView
{
    public class CalendarTreeViewDataSource : TreeViewDataSource<ICalendarAccount>
    {
        public CalendarTreeViewDataSource(
            ILogger logger,
            IApplication application,
            Func<IAccount, CalendarAccountItemsDataSource> accountDataSourceFactory,
            IObserver<TreeEventArgs> treeObserver,
            IUserManager userManager,
            MiraLor.LockedFeatures.ILockedFeatureDialogService lockedFeaturesDialogService)
            : base(logger, application, accountDataSourceFactory, treeObserver, userManager, lockedFeaturesDialogService)
        {
        }

        protected override void DataSourceRemoved(AccountItemsDataSource dataSource)
        {
            // Only calendar data sources are disposed; any other kind is left alone.
            if (dataSource is CalendarAccountItemsDataSource calendarDataSource)
            {
                calendarDataSource.Dispose();
            }
        }

        public bool IsReplacingNode(Account account)
        {
            // Returns false both when no data source matches the account and when the match is not
            // a calendar data source.
            return accountDataSources.FirstOrDefault(ds => ds.Account?.Account == account) is CalendarAccountItemsDataSource calendarDataSource && calendarDataSource.NodeReplacing;
        }

        protected override void OnSelectedItemChanged()
        {
            RaisePropertyChanged(nameof(SelectedCalendarAccountItemViewModel));
        }

        public CalendarAccountItemViewModel SelectedCalendarAccountItemViewModel
        {
            get
            {
                return SelectedItem?.Model as CalendarAccountItemViewModel;
            }
            set
            {
                // Assigning the view model that is already selected does nothing.
                if (SelectedCalendarAccountItemViewModel != value)
                {
                    if (value != null)
                    {
                        var node = FindNode(value);
                        if (node != null)
                        {
                            // Every ancestor is expanded first so the selected node is visible in
                            // the tree.
                            for (var parent = node?.Parent; parent != null; parent = parent.Parent)
                            {
                                parent.IsExpanded = true;
                            }

                            SelectedItem = node;
                        }
                        else
                        {
                            //it didn't find the node, so ensure that the first root is selected
                            var firstAccount = accountDataSources.OfType<CalendarAccountItemsDataSource>().FirstOrDefault();
                            // With no calendar data source at all, the current selection is left
                            // unchanged.
                            if (firstAccount != null)
                            {
                                // The first account's root node is found again through its view
                                // model's Id, and that node is selected.
                                var rootViewModelID = ((AccountItemNode)firstAccount.Root).ViewModel.Id;
                                var newNode = firstAccount.FindNode(rootViewModelID);
                                SelectedItem = newNode;
                            }
                        }
                    }
                    else
                        SelectedItem = null;
                }
            }
        }

        public CalendarAccountItemViewModel GetFolder(Account account, ulong folderId)
        {
            CalendarAccountItemViewModel folderViewModel = null;
            // Returns null when the account has no calendar data source or when no node has
            // folderId.
            var accountDataSource = accountDataSources.OfType<CalendarAccountItemsDataSource>().FirstOrDefault(ds => ds.Account.Account == account);
            if (accountDataSource != null)
            {
                folderViewModel = accountDataSource.FindNode(folderId)?.ViewModel as CalendarAccountItemViewModel;
            }
            return folderViewModel;
        }

        public CalendarFolderViewModel GetFirstCheckedFolder(Account account)
        {
            CalendarFolderViewModel defaultFolder = null;
            var accountDataSource = accountDataSources.OfType<CalendarAccountItemsDataSource>().FirstOrDefault(ds => ds.Account.Account == account);
            if (accountDataSource != null)
            {
                // Takes the first checked node whose view model is a calendar folder, in the order
                // GetCheckedNodes yields them; null if there is none.
                defaultFolder = accountDataSource
                                .GetCheckedNodes()
                                .Select(x => x.ViewModel)
                                .OfType<CalendarFolderViewModel>()
                                .FirstOrDefault();
            }
            return defaultFolder;
        }

        public CalendarAccountItemViewModel GetRoot(Account account)
        {
            var accountDataSource = accountDataSources.OfType<CalendarAccountItemsDataSource>().FirstOrDefault(ds => ds.Account.Account == account);
            // Null when no data source matches, the root is not an AccountItemNode, or its view
            // model is not a calendar item.
            return (accountDataSource?.Root as AccountItemNode)?.ViewModel as CalendarAccountItemViewModel;
        }
    }
}
