namespace GalreRex.Mail.Wpf.Views
{
    using GalaSoft.MvvmLight.Command;

    using GalreRex.Controls.Wpf.SharpTreeView;
    using GalreRex.DragAndDrop.Wpf.Utilities;
    using GalreRex.Mail.Wpf.Behaviors;
    using GalreRex.Mail.Wpf.Commands;
    using GalreRex.Mail.Wpf.Controls;
    using GalreRex.Mail.Wpf.Controls.TreeView;
    using GalreRex.Mail.Wpf.ViewModels;

    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using System.Windows.Interactivity;
    using System.Windows.Media;

    public partial class MailFoldersTreeView : UserControlBase
    {
        /// <summary>
        /// Holds the device from the last touch down, so touch up and the hold gesture only act
        /// when they come from that same finger.
        /// </summary>
        private TouchDevice touchDevice;
        protected RelayCommand PasteMessagesCommand { get; set; }

        public MailFoldersTreeView()
        {
            InitializeComponent();
            Loaded += OnLoaded;
            PasteMessagesCommand = new RelayCommand(ExecutePasteMessages, CanExecutePasteMessages);

            treeView.SelectionChanged += TreeViewOnSelectionChanged;
        }

        private void TreeViewOnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The paste target is the selected node, so whether paste can run changes with every
            // selection.
            PasteMessagesCommand.RaiseCanExecuteChanged();
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            var mainWindowCommands = WindowCommandsProvider.GetCommands(this);
            var viewModel = DataContext as MailFoldersTreeViewModel;
            // Runs on Loaded because the window commands and the DataContext are looked up from
            // the visual tree. A view model of another type makes viewModel null and this line
            // throws.
            CompositeCommandBindings.RegisterCommand(this, mainWindowCommands.NewMail, viewModel.NewMailCommand);
            CompositeCommandBindings.RegisterCommand(this, mainWindowCommands.PasteMessages, PasteMessagesCommand);
        }

        private bool CanExecutePasteMessages()
        {
            // Only account nodes can take pasted messages. Any other node, or no selection, leaves
            // the command disabled.
            return (treeView.SelectedItem as AccountItemNode)?.CanPasteMessages() == true;
        }

        private void ExecutePasteMessages()
        {
            (treeView.SelectedItem as AccountItemNode)?.PasteMessages();
        }

        private void treeView_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Do not let selecting new item with right mouse button.
            e.Handled = true;
        }

        private void MailFoldersTreeView_OnLayoutUpdated(object sender, System.EventArgs e)
        {
            // Workaround for MailFoldersTreeView flickering
            var behavior = Interaction.GetBehaviors(treeView).FirstOrDefault(i => i.GetType() == typeof(PreventFlickeringOnScrollBehavior));
            if (behavior != null)
            {
                // Detaching and attaching again makes the behavior run its setup anew after every
                // layout pass. This runs often, so it has to stay cheap.
                behavior.Detach();
                behavior.Attach(treeView);
            }
        }

        #region Drag from touch screen support methods.

        /// <summary>
        /// Finds border of <see cref="ListView"/> scrollviewer.
        /// Border controls the scrolling.
        /// </summary>
        /// <param name="scrollViewer">ScrollViewer from which border will be extracted</param>
        /// <returns>Border of ScrollViewer</returns>
        private Border GetBorder(ScrollViewer scrollViewer)
        {
            return VisualTreeHelper.GetChild(scrollViewer, 0) as Border;
        }

        /// <summary>
        /// Gets <see cref="ListView"/> scrollviewer
        /// </summary>
        /// <param name="listView">Listview from which scrollviewer will be extracted</param>
        /// <returns>ListView scrollviewer</returns>
        private ScrollViewer GetScrollViewer(ListView listView)
        {
            // Relies on the template having a Decorator as its first child. Any other template
            // gives null, and the touch handlers then skip the scroll settings.
            return (VisualTreeHelper.GetChild(listView, 0) as Decorator)?.Child as ScrollViewer;
        }

        /// <summary>
        /// Gets touch device PreviewDown event and get information about with which device user pressed to the screen
        /// </summary>
        /// <param name="sender">TreeView</param>
        /// <param name="e"><see cref="TouchEventArgs"/></param>
        private void TreeView_OnPreviewTouchDown(object sender, TouchEventArgs e)
        {
            touchDevice = e.TouchDevice;
            // Drag stays off while the finger is down, so a plain touch scrolls the tree. Drag is
            // turned back on by touch up or by a hold.
            treeView.PreventDrag = true;
            var scroll = GetScrollViewer(treeView);
            if (scroll != null)
            {
                scroll.IsManipulationEnabled = true;
                var border = GetBorder(scroll);
                if (border != null)
                {
                    border.IsManipulationEnabled = true;
                }
            }
        }

        /// <summary>
        /// Gets touch device PreviewUp event and checks if user touched with the same device as on down event.
        /// </summary>
        /// <param name="sender">TreeView</param>        
        /// <param name="e"><see cref="TouchEventArgs"/></param>
        private void TreeView_OnPreviewTouchUp(object sender, TouchEventArgs e)
        {
            // A touch up from a second finger must not enable drag while the first finger is still
            // down.
            if (touchDevice != null && touchDevice.Id == e.TouchDevice.Id)
            {
                treeView.PreventDrag = false;
            }
        }

        /// <summary>
        /// Gets Drop event and set layout correctly after drop event.
        /// </summary>
        /// <param name="sender">TreeView</param>        
        /// <param name="e"><see cref="DragEventArgs"/></param>
        private void TreeView_OnDrop(object sender, DragEventArgs e)
        {
            UpdateLayout();
        }

        /// <summary>
        /// Gets touch device event and begins drag action.
        /// </summary>
        /// <param name="sender">TreeView</param>
        /// <param name="e"><see cref="StylusSystemGestureEventArgs"/></param>
        private void TreeView_OnStylusSystemGesture(object sender, StylusSystemGestureEventArgs e)
        {
            // Ignores gestures from any device other than the one recorded on touch down, and
            // gestures that arrive before any touch down.
            if (touchDevice == null || e?.StylusDevice == null || e.StylusDevice.Id != touchDevice.Id)
            {
                return;
            }

            // Modifications to TreeView selection should not be allowed because it will disable dragging.
            if (e.SystemGesture == SystemGesture.HoldEnter)
            {
                treeView.PreventDrag = false;
                var scroll = GetScrollViewer(treeView);
                if (scroll != null)
                {
                    scroll.ReleaseTouchCapture(touchDevice);
                    scroll.IsManipulationEnabled = false;
                    var border = GetBorder(scroll);
                    if (border != null)
                    {
                        border.IsManipulationEnabled = false;
                    }

                    // The drag starts from the item under the finger. Empty space under the finger
                    // starts nothing.
                    if (treeView.GetItemContainerAt(e.GetPosition(treeView)) is SharpTreeViewItem item)
                    {
                        item.Node?.StartDrag(item, new[] { item.Node });
                    }
                }
            }
        }

        #endregion

        public void HandleMessagesCopied()
        {
            // Called from outside after a copy, because the copy does not change the selection and
            // so the paste state would otherwise stay stale.
            PasteMessagesCommand.RaiseCanExecuteChanged();
        }
    }
}
