/*
 * Shows mail account folders in a SharpTreeView and links that tree to dialogs, window commands
 * and a keyboard-focus highlight. Setting TreeViewDataSource installs the source's root,
 * subscribes to its load event and starts loading; once loading finishes, the inbox (or the root)
 * is selected if nothing is selected yet. On Loaded the control creates rename and new-folder
 * commands and registers them with the window's composite commands. It also subscribes to
 * TreeObservable, so tree events become error dialogs, yes/no confirmations or a cancelable copy
 * dialog, and it attaches a focus adorner to the item panel. Unloaded disposes the subscription,
 * deactivates the commands and detaches the adorner and the scroll handler. While dragging, a
 * hovered node expands after a one-second pause.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using MiraLor.Localization;
using GalreRex.Controls.Wpf.SharpTreeView;
using GalreRex.Framework;
using GalreRex.Framework.Wpf.Prism;
using GalreRex.Mail.Wpf.Commands;
using GalreRex.Mail.Wpf.Core;
using OfficeSuite.Organizer.Wpf.Events;
using Prism.Commands;

namespace GalreRex.Mail.Wpf.Controls.TreeView
{
    public class AccountItemsTreeView : SharpTreeView
    {
        /// <summary>
        /// Created in the Loaded handler, so it is null before then and the focus handlers do
        /// nothing until it exists.
        /// </summary>
        private TreeViewItemFocusAdorner focusAdorner;
        /// <summary>
        /// Keys that make PreviewKeyDown switch briefly to multiple selection; Next and Prior are
        /// PageDown and PageUp.
        /// </summary>
        private readonly Key[] navigationKeys = { Key.Down, Key.Up, Key.Left, Key.Right, Key.Next, Key.Prior, Key.Home, Key.End };
        /// <summary>
        /// Holds the throttled drag-expand subscription created in OnInitialized.
        /// </summary>
        private CompositeDisposable dragDelayDisposable = new CompositeDisposable();
        private IDisposable treeEventSubscription;
        /// <summary>
        /// A dragged-over node expands only after 1000 ms pass with no further DragEnterItem event.
        /// </summary>
        private const int DragDelayToExpandTimeMs = 1000;
        /// <summary>
        /// DragEnterItem clears this flag, and DragLeaveItem and a drop set it. The throttled
        /// handler expands a node only while it is false, so leaving or dropping within the delay
        /// cancels the expansion.
        /// </summary>
        private bool dragLeft;
        /// <summary>
        /// Copies of more than 20 items show the cancelable copy dialog; exactly 20 does not.
        /// </summary>
        private const int copyMessagesThreshold = 20;

        /// <summary>
        /// The change callback detaches the old source, then installs and loads the new one.
        /// </summary>
        public static readonly DependencyProperty TreeViewDataSourceProperty =
            DependencyProperty.Register("TreeViewDataSource", typeof(ITreeViewDataSource), typeof(AccountItemsTreeView), new PropertyMetadata(OnTreeViewDataSourcePropertyChanged));

        /// <summary>
        /// A bubbling event, raised with focusSelected false on every selection change.
        /// </summary>
        public static readonly RoutedEvent FolderFocusShiftEvent = EventManager.RegisterRoutedEvent("FolderFocusShift", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(AccountItemsTreeView));

        static AccountItemsTreeView()
        {
            // Single selection is this type's default; PreviewKeyDown changes it only for a
            // moment.
            SelectionModeProperty.OverrideMetadata(typeof(AccountItemsTreeView), new FrameworkPropertyMetadata(SelectionMode.Single));
        }

        public AccountItemsTreeView()
        {
            // Delete acts on the first top-level selected node, and only when that node is an
            // AccountItemNode.
            CommandBindings.Add(new CommandBinding(ApplicationCommands.Delete, OnDeleteCommandExecuted, OnDeleteCommandCanExecute));
            PreviewKeyDown += AccountItemsTreeView_PreviewKeyDown;
            TouchDown += AccountItemsTreeView_TouchDown;
            // The remaining wiring waits for Initialized.
            Initialized += OnInitialized;
            GotFocus += OnGotFocus;
            LostFocus += OnLostFocus;
        }

        private void OnGotFocus(object sender, RoutedEventArgs e)
        {
            // Only containers of the custom item type move the highlight. Focus on other elements,
            // or focus before Loaded creates the adorner, is ignored.
            if (e.OriginalSource is TreeViewItemWithContextMenu && focusAdorner != null)
            {
                focusAdorner.FocusedElement = e.OriginalSource as TreeViewItemWithContextMenu;
                // On focus the layer update is queued on the dispatcher; on lost focus it runs at
                // once.
                Dispatcher?.InvokeAsync(UpdateAdornerLayer);
            }
        }

        private void OnLostFocus(object sender, RoutedEventArgs e)
        {
            if (e.OriginalSource is TreeViewItemWithContextMenu && focusAdorner != null)
            {
                focusAdorner.FocusedElement = null;
                UpdateAdornerLayer();
            }
        }

        private void OnInitialized(object sender, EventArgs args)
        {
            Loaded += AccountItemsTreeView_Loaded;
            Unloaded += AccountItemsTreeView_Unloaded;
            SelectionChanged += AccountItemsTreeView_SelectionChanged;

            DragEnterItem += (sender2, args2) => dragLeft = false;
            DragLeaveItem += (sender2, args2) => dragLeft = true;

            // Throttle passes on only the last DragEnterItem after 1000 ms of silence, and
            // ObserveOnDispatcher brings it back to the UI thread. Example: entering A at 0 ms and
            // B at 400 ms expands only B, at about 1400 ms, unless a leave or a drop set dragLeft
            // first.
            dragDelayDisposable.Add(
                Observable.FromEventPattern<DragOverItemHandler, DragOverItemEventArgs>(h => DragEnterItem += h, h => DragEnterItem -= h)
                    .Throttle(TimeSpan.FromMilliseconds(DragDelayToExpandTimeMs))
                    .ObserveOnDispatcher()
                    .Subscribe(evnt =>
                               {
                                   if (!dragLeft && evnt.EventArgs?.DragOverItem != null)
                                   {
                                       evnt.EventArgs.DragOverItem.Node.IsExpanded = true;
                                   }
                               }));
        }

        private void AccountItemsTreeView_TouchDown(object sender, TouchEventArgs e)
        {
            // A touch closes both tree context menus; a menu resource that is not found is
            // skipped.
            ContextMenu rightButtonDragContextMenu = TryFindResource("SharpTreeViewRightButtonDragContextMenu") as ContextMenu;
            ContextMenu treeViewContextMenu = TryFindResource("SharpTreeViewContextMenu") as ContextMenu;
            if (rightButtonDragContextMenu != null)
            {
                rightButtonDragContextMenu.IsOpen = false;
            }

            if (treeViewContextMenu != null)
            {
                treeViewContextMenu.IsOpen = false;
            }
        }

        private void AccountItemsTreeView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Return marks a keyboard-focused ListViewItem as selected.
            if (e.Key == Key.Return)
            {
                if (Keyboard.FocusedElement is ListViewItem listViewItem)
                {
                    listViewItem.IsSelected = true;
                }
            }

            // The key's default handling runs while the mode is Multiple, and the Send-priority
            // callback restores Single right afterwards.
            if (navigationKeys.Contains(e.Key))
            {
                SelectionMode = SelectionMode.Multiple;
                Application.Current.Dispatcher.InvokeAsync(() => { SelectionMode = SelectionMode.Single; }, DispatcherPriority.Send);
            }
        }

        private void OnDeleteCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Only the first top-level selected node is checked. With no selection or another node
            // type, CanExecute keeps its default of false.
            SharpTreeNode[] selectedNodes = ((SharpTreeView)sender).GetTopLevelSelection().ToArray();
            if (selectedNodes.Length != 0 && selectedNodes[0] is AccountItemNode)
            {
                e.CanExecute = (selectedNodes[0] as AccountItemNode).DeleteCommand.CanExecute();
            }
        }

        private void OnDeleteCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            SharpTreeNode[] selectedNodes = ((SharpTreeView)sender).GetTopLevelSelection().ToArray();
            if (selectedNodes.Length != 0 && selectedNodes[0] is AccountItemNode)
            {
                (selectedNodes[0] as AccountItemNode).DeleteCommand.Execute();
                // The command is marked handled only when a node's delete ran; otherwise it keeps
                // routing.
                e.Handled = true;
            }
        }

        /// <summary>
        /// Localization and TreeObservable must be assigned before Loaded: the Loaded handler
        /// subscribes to TreeObservable directly, and the dialogs localize every text.
        /// </summary>
        public ILogger Logger { get; set; }

        public DelegateCommand RenameCommand { get; set; }

        public DelegateCommand NewFolderCommand { get; set; }

        public ILocalization Localization { get; set; }

        public Subject<TreeEventArgs> TreeObservable { get; set; }

        /// <summary>
        /// Subject delivers events synchronously. For the four confirmation types, args.Data holds
        /// a folder name on the way in and is replaced with the bool answer, which the sender reads
        /// from the same args object. Unlisted event types are ignored.
        /// </summary>
        private void OnTreeEvent(TreeEventArgs args)
        {
            switch (args.EventType)
            {
                case TreeEventType.DuplicateFolderName:
                    // Error dialogs are queued on the dispatcher; the confirmation and
                    // invalid-name dialogs open immediately.
                    ShowErrorDialog("OSM_DuplicateFolderNameErrorMessage", "OSM_DuplicateFolderNameErrorTitle");
                    return;
                case TreeEventType.MoveToFolderWithChildWithSameName:
                    ShowErrorDialog("OSM_FolderMoveFailedMessage", "OSM_MoveFolderFailedTitle");
                    return;
                case TreeEventType.InvalidFolderName:
                    ShowInvalidFolderNameErrorDialog();
                    return;
                case TreeEventType.CopyOperationStarted:
                    ShowCopyDialogIfNecessary(args.Data as LongOperationContext);
                    return;
                case TreeEventType.EmptyTrashFolderConfirmation:
                    // The name is formatted into the localized text; a Data value that is not a
                    // string formats as empty.
                    args.Data = AskForConfirmation(string.Format(Localization.Localize("OSM_EmptyTrashFolderConfirmation"), args.Data as string));
                    return;
                case TreeEventType.DeleteMailFolderPermanently:
                    args.Data = AskForConfirmation(string.Format(Localization.Localize("OSM_DeleteMailFolderPermanently"), args.Data as string));
                    return;
                case TreeEventType.MoveMailFolderToTrash:
                    args.Data = AskForConfirmation(string.Format(Localization.Localize("OSM_MoveMailFolderToTrash"), args.Data as string));
                    return;
                case TreeEventType.DeleteAllMails:
                    args.Data = AskForConfirmation(string.Format(Localization.Localize("OSM_DeleteAllMails"), args.Data as string));
                    return;
            }
        }

        /// <summary>
        /// Example: with 25 items the dialog is shown and closed when the copy task completes; with
        /// 20 it returns without showing anything.
        /// </summary>
        private void ShowCopyDialogIfNecessary(LongOperationContext operationContext)
        {
            var copyDialog = new GaldeTixAdvancedDialog();
            if (operationContext.NumberOfItems > copyMessagesThreshold)
            {
                // The continuation is registered before Show, so the task's completion closes the
                // dialog even while Show is waiting for a result.
                operationContext.Task.ContinueWith(t => { copyDialog.Close(); }, TaskScheduler.Default);
                if (copyDialog.Show(Localization.Localize("OSM_CopyDialogMessage"), Localization.Localize("OSM_CopyDialogTitle"), MessageBoxButton.Cancel, MessageBoxImage.Information) == MessageBoxResult.Cancel)
                {
                    // Cancellation is requested only when Show returns Cancel.
                    operationContext.CancellationTokenSource.Cancel();
                }
            }
        }

        private void ShowInvalidFolderNameErrorDialog()
        {
            string message = Localization.Localize("OSM_InvalidFolderName");
            string caption = Localization.Localize("OSM_DialogCaption");

            GaldeTixDialog dialog = new GaldeTixDialog();
            dialog.Show(message, caption);
        }

        private void ShowErrorDialog(string messageLocalizationKey, string titleLocalizationKey)
        {
            // Queuing lets OnTreeEvent return to the sender before the dialog appears.
            Dispatcher.InvokeAsync(() =>
                                   {
                                       var messageBox = new GaldeTixDialog();
                                       messageBox.Show(Localization.Localize(messageLocalizationKey), Localization.Localize(titleLocalizationKey));
                                   });
        }

        protected override void OnPreviewDrop(DragEventArgs e)
        {
            base.OnPreviewDrop(e);
            // A drop counts as leaving, so a pending throttled expansion does nothing after the
            // drop.
            dragLeft = true;
        }

        private void AccountItemsTreeView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Whether a new folder can be created depends on the selected node, so the command
            // re-queries on each selection change.
            NewFolderCommand?.RaiseCanExecuteChanged();
        }

        private void AccountItemsTreeView_Loaded(object sender, RoutedEventArgs e)
        {
            // The commands are recreated on every Loaded, which replaces the earlier instances.
            RenameCommand = new DelegateCommand(OnRenameCommandExecuted, OnRenameCommandCanExecute);
            NewFolderCommand = new DelegateCommand(OnNewFolderCommandExecuted, OnNewFolderCommandCanExecute);

            // Disposed in the Unloaded handler, so tree events are handled only while the control
            // is loaded.
            treeEventSubscription = TreeObservable.Subscribe(OnTreeEvent);

            IMainWindowCommands commands = WindowCommandsProvider.GetCommands(this);
            // The composite commands are marked active here and inactive in the Unloaded handler.
            CompositeCommandBindings.RegisterCommand(this, commands.NewFolder, NewFolderCommand);
            CompositeCommandBindings.RegisterCommand(this, commands.RenameFolder, RenameCommand);
            NewFolderCommand.IsActive = true;
            RenameCommand.IsActive = true;

            // The adorner sits on the first VirtualizingStackPanel found depth-first. If no
            // adorner layer exists, the adorner is never added.
            FrameworkElement child = FindChild<VirtualizingStackPanel>(this);
            focusAdorner = new TreeViewItemFocusAdorner(child);
            AdornerLayer.GetAdornerLayer(child)?.Add(focusAdorner);
            // Redrawing on scroll keeps the highlight aligned with the item while it moves.
            ScrollViewer viewer = FindSimpleVisualChild<ScrollViewer>(this);
            if (viewer != null)
            {
                viewer.ScrollChanged += ViewerOnScrollChanged;
            }
        }

        private void ViewerOnScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            UpdateAdornerLayer();
        }

        private void UpdateAdornerLayer()
        {
            // The panel is looked up again on each call instead of being cached.
            FrameworkElement child = FindChild<VirtualizingStackPanel>(this);
            if (child != null)
            {
                AdornerLayer.GetAdornerLayer(child)?.Update();
            }
        }

        /// <summary>
        /// Walks down only the first child at each level and returns the element itself if it
        /// already matches.
        /// </summary>
        private static T FindSimpleVisualChild<T>(DependencyObject element)
            where T : class
        {
            while (element != null)
            {
                if (element is T)
                {
                    return element as T;
                }
                else
                {
                    element = VisualTreeHelper.GetChild(element, 0);
                }
            }
            return null;
        }

        /// <summary>
        /// Depth-first pre-order search that excludes the parent itself. A match deep under child 0
        /// wins over child 1, even when child 1 matches directly.
        /// </summary>
        private static T FindChild<T>(DependencyObject parent)
            where T : class
        {
            if (parent != null)
            {
                var childrenCount = VisualTreeHelper.GetChildrenCount(parent);
                for (int i = 0; i < childrenCount; i++)
                {
                    var child = VisualTreeHelper.GetChild(parent, i);
                    if (child is T)
                        return child as T;

                    var result = FindChild<T>(child);
                    if (result != null)
                    {
                        return result;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns false when nothing is selected or the selection is not an AccountItemNode.
        /// </summary>
        private bool OnRenameCommandCanExecute()
        {
            return (SelectedItem as AccountItemNode)?.RenameCommand.CanExecute() ?? false;
        }

        /// <summary>
        /// Does nothing unless the selection is an AccountItemNode.
        /// </summary>
        private void OnRenameCommandExecuted()
        {
            (SelectedItem as AccountItemNode)?.RenameCommand.Execute();
        }

        /// <summary>
        /// Does nothing unless the selection is an AccountItemNode.
        /// </summary>
        private void OnNewFolderCommandExecuted()
        {
            (SelectedItem as AccountItemNode)?.NewFolderCommand.Execute();
        }

        private bool OnNewFolderCommandCanExecute()
        {
            return (SelectedItem as AccountItemNode)?.NewFolderCommand.CanExecute() ?? false;
        }

        /// <summary>
        /// Undoes the Loaded setup: ends the tree subscription, deactivates both commands and
        /// removes the adorner and the scroll handler.
        /// </summary>
        private void AccountItemsTreeView_Unloaded(object sender, RoutedEventArgs e)
        {
            treeEventSubscription?.Dispose();
            NewFolderCommand.IsActive = false;
            RenameCommand.IsActive = false;

            FrameworkElement child = FindChild<VirtualizingStackPanel>(this);
            if (child != null)
            {
                AdornerLayer.GetAdornerLayer(child)?.Remove(focusAdorner);
            }

            ScrollViewer viewer = FindSimpleVisualChild<ScrollViewer>(this);
            if (viewer != null)
            {
                viewer.ScrollChanged -= ViewerOnScrollChanged;
            }
        }

        /// <summary>
        /// Items are wrapped in TreeViewItemWithContextMenu, the type the focus handlers check for.
        /// </summary>
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new TreeViewItemWithContextMenu();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is TreeViewItemWithContextMenu;
        }

        /// <summary>
        /// Returns true only when the user chooses Yes.
        /// </summary>
        private bool AskForConfirmation(string message)
        {
            var messageBox = new GaldeTixDialog();
            return messageBox.Show(message, Localization.Localize("OSM_DialogCaption"), MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        protected override void OnSelectionChanged(SelectionChangedEventArgs e)
        {
            base.OnSelectionChanged(e);

            // Listeners above the tree learn about each selection change without a request to
            // focus the selected item.
            RaiseFolderFocusShiftEvent(false);
        }

        public ITreeViewDataSource TreeViewDataSource
        {
            get => (ITreeViewDataSource)GetValue(TreeViewDataSourceProperty);
            set => SetValue(TreeViewDataSourceProperty, value);
        }

        /// <summary>
        /// The old source is detached first, so a replaced source can no longer trigger default
        /// selection. The handler is attached before LoadData, so a load that completes during that
        /// call is not missed. Setting null leaves Root unchanged.
        /// </summary>
        private static void OnTreeViewDataSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var newDataSource = e.NewValue as ITreeViewDataSource;
            var oldDataSource = e.OldValue as ITreeViewDataSource;
            var treeView = d as AccountItemsTreeView;

            if (oldDataSource != null)
            {
                oldDataSource.AccountDataSourceLoaded -= treeView.DataSource_AccountDataSourceLoaded;
            }

            if (newDataSource != null)
            {
                treeView.Root = newDataSource.Root;
                newDataSource.AccountDataSourceLoaded += treeView.DataSource_AccountDataSourceLoaded;
                newDataSource.LoadData();
            }
        }

        /// <summary>
        /// The load event may arrive off the UI thread, so the work is marshalled to the
        /// application dispatcher. A selection the user made before loading finished is kept.
        /// </summary>
        private void DataSource_AccountDataSourceLoaded(object sender, AccountItemsDataSourceEventArgs e)
        {
            Application.Current.Dispatcher.InvokeAsync(() =>
                                                       {
                                                           if (SelectedItem == null)
                                                           {
                                                               SelectDefaultItem(e.DataSource);
                                                           }
                                                       });
        }

        /// <summary>
        /// Prefers the inbox and falls back to the root, then selects the node and gives it focus.
        /// </summary>
        private void SelectDefaultItem(AccountItemsDataSource dataSource)
        {
            AccountItemNode inbox = dataSource.Inbox;
            if (inbox != null)
            {
                inbox.IsSelected = true;
                FocusNode(inbox);
            }
            else
            {
                dataSource.Root.IsSelected = true;
                FocusNode(dataSource.Root);
            }
        }

        private void RaiseFolderFocusShiftEvent(bool focusSelected)
        {
            // The flag travels in the custom FolderFocusShiftEventArgs.
            RoutedEventArgs routedEventArgs = new FolderFocusShiftEventArgs(FolderFocusShiftEvent, focusSelected);
            RaiseEvent(routedEventArgs);
        }
    }
}
