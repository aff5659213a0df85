/*
 * Builds and keeps up to date the calendar folder tree for one account on top of the shared
 * account tree data source. Each node pairs a view model from the injected folder factory with a
 * node from the injected node factory, and Load sets the root from the account's root folder once
 * the base load has run. Folder update messages are copied field by field onto the node's view
 * model. A change of order or default status asks for a resort, and a folder that should no longer
 * show is removed. Added nodes get their check state, and the default calendar is expanded.
 * NodeReplacing is true only while a base node replacement runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Calendar.Core;
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Controls.Wpf.SharpTreeView;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.Messages;
using OfficeSuite.Organizer.Wpf.Controls.TreeView;

namespace OfficeSuite.Calendar.Wpf.Controls.TreeView;

public class CalendarAccountItemsDataSource : AccountItemsDataSource
{
    private readonly ICalendarApplication application;
    private readonly Func<ICalendarAccount, Folder, bool, CalendarFolderViewModel> calendarFolderViewModelFactory;
    private readonly Func<ICalendarAccount, Folder, bool, CalendarAccountRootViewModel> accountRootViewModelFactory;
    private readonly Func<IObserver<TreeEventArgs>, CalendarAccountItemViewModel, CalendarAccountItemNode> accountItemNodeFactory;
    /// <summary>
    /// Raised only around base.ReplaceNode and exposed read-only through NodeReplacing, so other
    /// code can tell a node replacement apart from an ordinary change.
    /// </summary>
    private bool nodereplacing;

    public CalendarAccountItemsDataSource(
        ICalendarApplication application,
        ICalendarAccount account,
        ILogger logger,
        IObserver<TreeEventArgs> treeObserver,
        IDispatcher dispatcher,
        Func<ICalendarAccount, Folder, bool, CalendarFolderViewModel>
            mailFolderViewModelFactory,
        Func<ICalendarAccount, Folder, bool, CalendarAccountRootViewModel>
            accountRootViewModelFactory,
        Func<IObserver<TreeEventArgs>, CalendarAccountItemViewModel, CalendarAccountItemNode>
            accountItemNodeFactory,
        IComparer<SharpTreeNode> comparer) : base(application, account, logger,
        treeObserver, dispatcher, comparer)
    {
        CalendarAccount = account;
        this.application = application;
        this.accountRootViewModelFactory = accountRootViewModelFactory;
        // The folder view-model factory arrives as mailFolderViewModelFactory and is kept here for
        // CreateNode and for the comparer view model.
        calendarFolderViewModelFactory = mailFolderViewModelFactory;
        this.accountItemNodeFactory = accountItemNodeFactory;
    }

    /// <summary>
    /// Property for accessing the CalendarAccount
    /// </summary>
    /// <value>
    /// Calendar account connected to this data source
    /// </value>
    public ICalendarAccount CalendarAccount { get; private set; }

    public bool NodeReplacing { get => nodereplacing; }

    public override Type ViewModelType => typeof(CalendarFolderViewModel);

    /// <summary>
    /// The as-cast turns any node that is not a calendar node into null, which the null-conditional
    /// test then skips; the result is null when no view model is marked default.
    /// </summary>
    public CalendarAccountItemNode DefaultCalendar => FlatData.Select(f => f as CalendarAccountItemNode).FirstOrDefault(f => f?.ViewModel?.IsDefaultCalendar == true);

    protected override AccountItemNode CreateNode(IFolder folder)
    {
        // The folder is passed through an as-cast to Folder, so the factory gets null for an
        // IFolder that is not a Folder; the node shares the data source's tree observer.
        return accountItemNodeFactory.Invoke(treeObserver,
            (CalendarAccountItemViewModel)calendarFolderViewModelFactory.Invoke(CalendarAccount, folder as Folder, IsTreeObserverEnabled));
    }

    protected override AccountItemNode CreateComparerNode(IFolder folder)
    {
        // The comparer view model gets the folder factory itself rather than a built view model.
        var comparerViewModel = new CalendarFolderComparerViewModel(logger, treeObserver, application,
            calendarFolderViewModelFactory, CalendarAccount, folder as Folder);
        return accountItemNodeFactory.Invoke(treeObserver, comparerViewModel);
    }

    protected override void OnFolderUpdate(
        FolderUpdated<IFolder> args,
        AccountItemNode node,
        AccountItemNode targetNode,
        ref bool needsResort)
    {
        // When the node's view model is not a calendar item, the whole update is skipped and
        // needsResort is left as the caller set it.
        var target = targetNode.ViewModel as CalendarAccountItemViewModel;

        if (target is not null
            && args.Folder is Folder update)
        {
            if (args.UpdatedProperties.Contains(nameof(Folder.Color)))
            {
                target.FolderColor = update.Color;
            }

            // A changed order index is copied and asks for a resort, which reads the new order.
            if (args.UpdatedProperties.Contains(nameof(Folder.OrderIndex))
                && target.OrderIndex != update.OrderIndex)
            {
                target.OrderIndex = update.OrderIndex;
                needsResort = true;
            }

            if (args.UpdatedProperties.Contains(nameof(Folder.DefaultCalendar))
                && target.IsDefaultCalendar != update.DefaultCalendar)
            {
                // DefaultCalendar is a bool?, so the lifted comparison also fires on null: with
                // target false and update null, false != null is true, IsDefaultCalendar is set to
                // false and a resort is still asked for.
                target.IsDefaultCalendar = update.DefaultCalendar.GetValueOrDefault();
                needsResort = true;
            }

            if (args.UpdatedProperties.Contains(nameof(Folder.ParentFolderId))
                && target.ParentFolderId != update.ParentFolderId)
            {
                target.ParentFolderId = update.ParentFolderId;
            }

            if (args.UpdatedProperties.Contains(nameof(Folder.IsRoot)) && target.IsRoot != update.IsRoot)
            {
                target.IsRoot = update.IsRoot;
            }

            if (args.UpdatedProperties.Contains(nameof(Folder.IsChecked))
                && target.IsChecked != update.IsChecked)
            {
                target.IsChecked = update.IsChecked;
            }

            if (args.UpdatedProperties.Contains(nameof(Folder.IsCurrentPrincipal)) && target.IsCurrentPrincipal != update.IsCurrentPrincipal)
            {
                target.IsCurrentPrincipal = update.IsCurrentPrincipal;
            }

            if (args.UpdatedProperties.Contains(nameof(Folder.PrincipalRoot)) && target.PrincipalRoot != update.PrincipalRoot)
            {
                target.PrincipalRoot = update.PrincipalRoot;
            }

            if (args.UpdatedProperties.Contains(nameof(Folder.UserPrivileges)))
            {
                if (target is CalendarFolderViewModel calendarFolder)
                {
                    // Privileges are only applied to full folder view models; other calendar item
                    // view models ignore this change.
                    calendarFolder.SetUserPrivilages(update.UserPrivileges);
                }
            }

            // This runs after every property copy, whatever properties changed, so a folder that
            // stops qualifying for the tree is removed on any update.
            if (!update.ShouldShowInTreeView())
            {
                this.RemoveNode(update);
            }
        }
    }

    protected override void OnNodeAdded(AccountItemNode node, IFolder folder)
    {
        // Expand the default folder if it has children
        if (node is CalendarAccountItemNode calendarNode
            && (calendarNode?.ViewModel?.IsDefaultCalendar).GetValueOrDefault())
        {
            if (node.HasChildren)
            {
                node.IsExpanded = true;
            }
        }

        // An explicit check state from the folder always wins. Without one, folder Id 0 gives
        // unchecked, IsCurrentPrincipal false gives unchecked, and anything else gives checked,
        // including a folder that is not a Folder, because null == false is false.
        if (folder.IsChecked == null)
        {
            if ((folder.Id == 0))
            {
                node.ViewModel.IsChecked = false;
            }
            else
            {
                if ((folder as Folder)?.IsCurrentPrincipal == false)
                {
                    node.ViewModel.IsChecked = false;
                }
                else
                {
                    node.ViewModel.IsChecked = true;
                }
            }
        }
        else
        {
            node.ViewModel.IsChecked = folder.IsChecked;
        }
    }

    public override void Load()
    {
        base.Load();
        // The root view model is built from the account's root folder with the same observer flag
        // that CreateNode uses.
        var accountRootViewModel =
            accountRootViewModelFactory.Invoke(CalendarAccount, CalendarAccount.Folders.GetRootFolder(), IsTreeObserverEnabled);
        Root = accountItemNodeFactory.Invoke(treeObserver, accountRootViewModel);
    }

    protected override void ReplaceNode(IFolder folder, AccountItemNode targetNode)
    {
        // The flag is true only while the base replacement runs and is cleared once it returns.
        nodereplacing = true;
        base.ReplaceNode(folder, targetNode);
        nodereplacing = false;
    }

    public override bool IsFolderDefaultItem(IFolder folder)
    {
        var isDefault = false;

        // A folder that is not a Folder, or whose DefaultCalendar is null, counts as not default.
        if (folder is Folder calendarFolder)
        {
            isDefault = calendarFolder.DefaultCalendar.GetValueOrDefault();
        }

        return isDefault;
    }
}
