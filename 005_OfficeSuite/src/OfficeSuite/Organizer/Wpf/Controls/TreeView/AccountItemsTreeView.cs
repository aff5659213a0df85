/*
 * Base WPF tree view for account folder trees. Its Rename, NewFolder, Delete and DeletePermanently
 * commands forward to the same commands on the selected AccountItemNode. The last three are active
 * only while the layout setting equals the layout this view was built for, and a binding keeps
 * that in step. Tree events from the observable become message boxes, and confirmation events get
 * the user's answer written back into their Data. When a data source finishes loading, the view
 * may select a default item. Drag targets are limited when account root nodes are being moved.
 */
using QuareFen.Localization.Resources;
using QuareFen.Wpf.Dialogs;
using OfficeSuite.Framework.Wpf.Bindings;
using OfficeSuite.Localization.Resources;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Events;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using OfficeSuite.Organizer.Wpf.Extensions;
using OfficeSuite.Controls.Wpf.SharpTreeView;
using MessageBoxButton = QuareFen.Wpf.Dialogs.MessageBoxButton;
using MessageBoxImage = QuareFen.Wpf.Dialogs.MessageBoxImage;
using MessageBoxResult = QuareFen.Wpf.Dialogs.MessageBoxResult;

namespace OfficeSuite.Organizer.Wpf.Controls.TreeView
{
    public abstract class AccountItemsTreeView : ContextMenuSharpTreeView
    {
        protected readonly ILayoutSettings layoutSettings;
        /// <summary>
        /// Holds the binding made in the constructor that calls LayoutChanged whenever
        /// MainLayoutType changes.
        /// </summary>
        private IBinding layoutChangedBinding;

        /// <summary>
        /// Bubbling event raised with focusSelected false whenever a non-null item becomes
        /// selected.
        /// </summary>
        public static readonly RoutedEvent FolderFocusShiftEvent =
            EventManager.RegisterRoutedEvent("FolderFocusShift", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(AccountItemsTreeView));

        protected abstract void SelectDefaultItem(AccountItemsDataSource dataSource);

        protected AccountItemsTreeView(IObservable<TreeEventArgs> treeObservable,
            ILayoutSettings layoutSettings,
            MainLayoutType mainLayoutType)
             : base(treeObservable)
        {

            // Rename is not tied to the layout; it is set active unconditionally below.
            RenameCommand = new(OnRenameCommandExecuted, OnRenameCommandCanExecute);

            NewFolderCommand = new(OnNewFolderCommandExecuted, OnNewFolderCommandCanExecute)
            {
                IsActive = layoutSettings.MainLayoutType == mainLayoutType
            };

            DeleteFolderCommand = new(OnDeleteSelectedFolderCommandExecuted,
                OnDeleteSelectedFolderCommandCanExecute)
            {
                IsActive = layoutSettings.MainLayoutType == mainLayoutType
            };

            DeleteFolderPermanentlyCommand = new(OnDeleteSelectedFolderPermanentlyCommandExecuted,
                OnDeleteSelectedFolderPermanentlyCommandCanExecute)
            {
                IsActive = layoutSettings.MainLayoutType == mainLayoutType
            };

            RenameCommand.IsActive = true;
            this.layoutSettings = layoutSettings;
            VirtualizingPanel.SetVirtualizationMode(this, VirtualizationMode.Standard);
            // Example: a view built for layout A gets LayoutChanged(false) when the setting
            // switches to B, which deactivates NewFolder, Delete and DeletePermanently, and
            // LayoutChanged(true) when it switches back.
            layoutChangedBinding = layoutSettings.BindProperty(ls => ls.MainLayoutType)
                .ToCommand((MainLayoutType l) => LayoutChanged(l == mainLayoutType));
        }

        protected virtual void LayoutChanged(bool isCurrentLayout)
        {
            NewFolderCommand.IsActive = isCurrentLayout;
            DeleteFolderCommand.IsActive = isCurrentLayout;
            DeleteFolderPermanentlyCommand.IsActive = isCurrentLayout;
        }

        /// <summary>
        /// Routed-command handler that uses the first item of the top-level selection. With an
        /// empty selection or a non-folder node, CanExecute keeps its default.
        /// </summary>
        protected void OnDeleteCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            var selection = ((SharpTreeView)sender).GetTopLevelSelection().ToArray();
            if(selection.Length > 0 && selection[0] is AccountItemNode node)
            {
                e.CanExecute = node.DeleteCommand.CanExecute();
            }
        }

        /// <summary>
        /// Handled is set only when a node ran the command, so otherwise the routed command keeps
        /// routing.
        /// </summary>
        protected void OnDeleteCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            var selection = ((SharpTreeView)sender).GetTopLevelSelection().ToArray();
            if (selection.Length > 0 && selection[0] is AccountItemNode node)
            {
                node.DeleteCommand.Execute();
                e.Handled = true;
            }
        }

        public DelegateCommand RenameCommand { get; set; }

        public DelegateCommand DeleteFolderCommand { get; set; }

        public DelegateCommand DeleteFolderPermanentlyCommand { get; set; }

        public DelegateCommand NewFolderCommand { get; set; }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);
            SelectionChanged += AccountItemsTreeView_SelectionChanged;
        }

        protected override void OnUnloaded()
        {
            // Only NewFolder and Rename are deactivated here; the delete commands keep their
            // state.
            base.OnUnloaded();

            NewFolderCommand.IsActive = false;
            RenameCommand.IsActive = false;
        }

        /// <summary>
        /// For the four confirmation events, Data arrives as a string that is formatted into the
        /// message and is replaced by the user's answer as a bool. Unhandled event types go to the
        /// base class.
        /// </summary>
        protected override void OnTreeEvent(TreeEventArgs args)
        {
            switch (args.EventType)
            {
                case TreeEventType.DuplicateFolderName:
                    ShowErrorDialog(OfficeStrings.OSM_DuplicateFolderNameErrorMessage,
                        OfficeStrings.OSM_DuplicateFolderNameErrorTitle);
                    break;
                case TreeEventType.MoveToFolderWithChildWithSameName:
                    ShowErrorDialog(OfficeStrings.OSM_FolderMoveFailedMessage,
                        OfficeStrings.OSM_MoveFolderFailedTitle);
                    break;
                case TreeEventType.InvalidFolderName:
                    ShowInvalidFolderNameErrorDialog();
                    break;
                case TreeEventType.FolderCreationUnsupportedByServer:
                    ShowFolderCreationUnsupportedByServerDialog();
                    break;
                case TreeEventType.EmptyTrashFolderConfirmation:
                    args.Data = AskForConfirmation(string.Format(
                        OfficeStrings.OSM_EmptyTrashFolderConfirmation, (args.Data as string)!));
                    break;
                case TreeEventType.DeleteMailFolderPermanently:
                    args.Data = AskForConfirmation(string.Format(
                        OfficeStrings.OSM_DeleteMailFolderPermanently, (args.Data as string)!));
                    break;
                case TreeEventType.MoveMailFolderToTrash:
                    args.Data = AskForConfirmation(string.Format(
                        OfficeStrings.OSM_MoveMailFolderToTrash, (args.Data as string)!));
                    break;
                case TreeEventType.DeleteAllMails:
                    args.Data = AskForConfirmation(string.Format(
                       OfficeStrings.OSM_DeleteAllMails, (args.Data as string)!));
                    break;
                default:
                    base.OnTreeEvent(args);
                    break;
            }
        }

        /// <summary>
        /// Shown modally, blocking until the user closes it.
        /// </summary>
        protected void ShowFolderCreationUnsupportedByServerDialog()
        {
            var message = OfficeStrings.OSM_Calendar_ServerUnsupportedOperation;
            var title = InternationalStrings.OSM_DialogCaption;

            new MessageBoxDialog2
            {
                Title = title,
                Text = message,
                MessageBoxImage = MessageBoxImage.Information,
                MessageBoxButton = MessageBoxButton.OK,
                Owner = Window.GetWindow(this)
            }.ShowDialog();
        }

        protected void ShowInvalidFolderNameErrorDialog()
        {
            var message = OfficeStrings.OSM_InvalidFolderName;
            var title = InternationalStrings.OSM_DialogCaption;

            new MessageBoxDialog2
            {
                Title = title,
                Text = message,
                MessageBoxImage = MessageBoxImage.Information,
                MessageBoxButton = MessageBoxButton.OK,
                Owner = Window.GetWindow(this)
            }.ShowDialog();
        }

        /// <summary>
        /// Queued with InvokeAsync, so the method returns before the dialog appears and the caller
        /// is not blocked, unlike the two dialogs above.
        /// </summary>
        protected void ShowErrorDialog(string message, string title)
        {
            Dispatcher.InvokeAsync(() =>
            {
                new MessageBoxDialog2
                {
                    Title = title,
                    Text = message,
                    MessageBoxImage = MessageBoxImage.Information,
                    MessageBoxButton = MessageBoxButton.OK,
                    Owner = Window.GetWindow(this)
                }.ShowDialog();
            });
        }

        /// <summary>
        /// Command availability depends on the selected node, so it is re-queried on each
        /// selection change.
        /// </summary>
        private void AccountItemsTreeView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            NewFolderCommand?.RaiseCanExecuteChanged();
            RenameCommand?.RaiseCanExecuteChanged();
            DeleteFolderCommand?.RaiseCanExecuteChanged();
            DeleteFolderPermanentlyCommand?.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// These handlers back the DelegateCommands: CanExecute is false when nothing or a
        /// non-folder node is selected, and Execute then does nothing.
        /// </summary>
        private bool OnRenameCommandCanExecute()
        {
            return (SelectedItem as AccountItemNode)?.RenameCommand.CanExecute() ?? false;
        }

        private void OnRenameCommandExecuted()
        {
            (SelectedItem as AccountItemNode)?.RenameCommand.Execute();
        }

        private void OnNewFolderCommandExecuted()
        {
            if (SelectedItem is AccountItemNode model)
            {
                model.NewFolderCommand.Execute();
            }
        }

        private bool OnNewFolderCommandCanExecute()
        {
            return (SelectedItem as AccountItemNode)?.NewFolderCommand.CanExecute() ?? false;
        }

        private void OnDeleteSelectedFolderCommandExecuted()
        {
            (SelectedItem as AccountItemNode)?.DeleteCommand.Execute();
        }

        private bool OnDeleteSelectedFolderCommandCanExecute()
        {
            return (SelectedItem as AccountItemNode)?.DeleteCommand.CanExecute() ?? false;
        }

        private void OnDeleteSelectedFolderPermanentlyCommandExecuted()
        {
            (SelectedItem as AccountItemNode)?.DeletePermanentlyCommand.Execute();
        }

        private bool OnDeleteSelectedFolderPermanentlyCommandCanExecute()
        {
            return (SelectedItem as AccountItemNode)?.DeletePermanentlyCommand.CanExecute() ?? false;
        }

        /// <summary>
        /// Modal yes/no dialog; any result other than Yes gives false.
        /// </summary>
        protected bool AskForConfirmation(string message)
        {
            var dialog = new MessageBoxDialog2
            {
                Title = InternationalStrings.OSM_DialogCaption,
                Text = message,
                MessageBoxImage = MessageBoxImage.Question,
                MessageBoxButton = MessageBoxButton.YesNo,
                Owner = Window.GetWindow(this)
            };

            dialog.ShowDialog();
            return (MessageBoxResult)dialog.GetResult() == MessageBoxResult.Yes;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            // A cleared selection raises no focus-shift event.
            if (SelectedItem != null)
            {
                RaiseFolderFocusShiftEvent(false);
            }
        }

        /// <summary>
        /// The old source is unhooked so it stops driving this view. The handler is attached before
        /// LoadData, so a loaded event raised during that call is still received.
        /// </summary>
        protected override void OnTreeViewDataSourcePropertyChanged(ITreeViewDataSource newDataSource, ITreeViewDataSource oldDataSource)
        {
            if (oldDataSource != null)
            {
                oldDataSource.AccountDataSourceLoaded -= DataSource_AccountDataSourceLoaded;
            }

            if (newDataSource != null)
            {
                Root = newDataSource.Root;
                newDataSource.AccountDataSourceLoaded += DataSource_AccountDataSourceLoaded;
                newDataSource.LoadData();
            }
        }

        /// <summary>
        /// Acts only when the source's tree observer is enabled. The selection is deferred to the
        /// application dispatcher and SelectedItem is rechecked when it runs, so a selection made
        /// in the meantime is kept.
        /// </summary>
        private void DataSource_AccountDataSourceLoaded(object? sender, AccountItemsDataSourceEventArgs e)
        {
            if (e.DataSource.IsTreeObserverEnabled)
            {
                Application.Current.Dispatcher.InvokeAsync(() =>
                {
                    if (SelectedItem == null)
                    {
                        SelectDefaultItem(e.DataSource);
                    }
                });
            }
        }

        private void RaiseFolderFocusShiftEvent(bool focusSelected)
        {
            RoutedEventArgs newEventArgs = new FolderFocusShiftEventArgs(FolderFocusShiftEvent, focusSelected);
            RaiseEvent(newEventArgs);
        }

        /// <summary>
        /// True when the node and each ancestor below the root tree node is the last of its
        /// siblings, so it is the final row of the last top-level branch. Example: node is the last
        /// child of B, and B is the last root child, giving true.
        /// </summary>
        private static bool AllParentNodesAreLast(SharpTreeNode node)
        {
            var allAreLast = node.IsLast;
            while (allAreLast && node.Parent is not RootTreeNode)
            {
                node = node.Parent!;
                allAreLast = node.IsLast;
            }
            return allAreLast;
        }

        /// <summary>
        /// If the dragged nodes start with an account root, drops are limited to reordering Root's
        /// children. Over another root, the drop goes before it, and also after the end when that
        /// root is last and has no children or is collapsed. Over the final visible row of the last
        /// branch, the drop goes at the end of Root. Every other case uses the base targets.
        /// </summary>
        public override List<DropTarget>? GetDropTargets(SharpTreeViewItem item, DragEventArgs e)
        {
            var nodesBeingMoved = (AccountItemNode[])e.Data.GetData(typeof(AccountItemNode[]))!;
            var isView = nodesBeingMoved?[0].ViewModel is IAccountRootNodeViewModel;

            if (isView)
            {
                var lastNode = ((AccountItemNode)item.Node);

                if (lastNode.ViewModel is IAccountRootNodeViewModel)
                {
                    var dropTarget = new SharpTreeView.DropTarget()
                    {
                        Item = item,
                        Node = Root!,
                        Place = SharpTreeView.DropPlace.Before,
                        Index = Root!.Children.IndexOf(lastNode),
                        Effect = DragDropEffects.Move
                    };

                    var targetList = new List<SharpTreeView.DropTarget>() { dropTarget };

                    if (lastNode.IsLast)
                    {
                        if (!lastNode.HasChildren || !lastNode.IsExpanded)
                            targetList.Add(new SharpTreeView.DropTarget()
                            {
                                Item = item,
                                Node = Root!,
                                Place = SharpTreeView.DropPlace.After,
                                Index = Root!.Children.Count,
                                Effect = DragDropEffects.Move
                            });
                    }

                    return targetList;
                }

                if (!lastNode.HasChildren || !lastNode.IsExpanded)
                {
                    if (AllParentNodesAreLast(lastNode))
                    {
                        return new List<SharpTreeView.DropTarget>()
                            {
                                new() {
                                    Item = item,
                                    Node = Root!,
                                    Place = SharpTreeView.DropPlace.After,
                                    Index = Root!.Children.Count,
                                    Effect = DragDropEffects.Move
                                    }
                            };
                    }
                }
            }

            return base.GetDropTargets(item, e);
        }
    }
}
