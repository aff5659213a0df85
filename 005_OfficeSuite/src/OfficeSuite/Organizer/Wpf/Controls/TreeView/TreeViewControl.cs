/*
 * Base control that adapts its account tree to touch. A touch press blocks dragging and lets the
 * scroll area pan, lifting the same finger allows dragging again, and a press-and-hold starts a
 * drag of the item under the finger. Initialize must run once TreeView is available to hook these
 * handlers. The recorded touch device links the touch and hold events.
 */
using Microsoft.Xaml.Behaviors;
using OfficeSuite.DragAndDrop.Wpf.Utilities;
using OfficeSuite.Organizer.Wpf.Behaviors;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using OfficeSuite.Controls.Wpf.SharpTreeView;

namespace OfficeSuite.Organizer.Wpf.Controls.TreeView
{
    public class TreeViewControl : UserControlBase
    {
        private TouchDevice touchDevice;

        /// <summary>
        /// Supplied by derived classes and used by Initialize and every handler, so it must be
        /// non-null before Initialize runs.
        /// </summary>
        protected virtual AccountItemsTreeView TreeView { get; }

        public void Initialize()
        {
            LayoutUpdated += OnLayoutUpdated;
            TreeView.PreviewMouseRightButtonDown += TreeView_PreviewMouseRightButtonDown;
            TreeView.PreviewTouchDown += TreeView_OnPreviewTouchDown;
            TreeView.PreviewTouchUp += TreeView_OnPreviewTouchUp;
            TreeView.Drop += TreeView_OnDrop;
            TreeView.StylusSystemGesture += TreeView_OnStylusSystemGesture;
        }

        protected void TreeView_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Marking the tunneling press as handled also marks its bubbling counterpart, so
            // ordinary right-button handlers on the tree do not run.
            e.Handled = true;
        }

        protected void OnLayoutUpdated(object sender, EventArgs e)
        {
            // Runs on every layout pass, detaching the flicker-prevention behavior, if one is
            // attached, and reattaching it to the tree.
            Behavior behaviorToBeFixed = Interaction.GetBehaviors(TreeView).FirstOrDefault(i => i.GetType() == typeof(PreventFlickeringOnScrollBehavior));
            if (behaviorToBeFixed != null)
            {
                behaviorToBeFixed.Detach();
                behaviorToBeFixed.Attach(TreeView);
            }
        }

        private Border GetBorder(ScrollViewer scrollViewer)
        {
            return VisualTreeHelper.GetChild(scrollViewer, 0) as Border;
        }

        private ScrollViewer GetScrollViewer(System.Windows.Controls.ListView listView)
        {
            // Expects the list's template to start with a Decorator that wraps the ScrollViewer,
            // and any other shape yields null.
            return (VisualTreeHelper.GetChild(listView, 0) as Decorator)?.Child as ScrollViewer;
        }

        protected void TreeView_OnPreviewTouchDown(object sender, TouchEventArgs e)
        {
            touchDevice = e.TouchDevice;
            TreeView.PreventDrag = true;

            var scrollViewer = GetScrollViewer(TreeView);
            if (scrollViewer != null)
            {
                // Enabling manipulation on the scroll viewer and its border lets the touch pan the
                // list while dragging is blocked.
                scrollViewer.IsManipulationEnabled = true;
                var border = GetBorder(scrollViewer);
                if (border != null)
                    border.IsManipulationEnabled = true;
            }
        }

        protected void TreeView_OnPreviewTouchUp(object sender, TouchEventArgs e)
        {
            // Only the finger that started the press allows dragging again.
            if (touchDevice != null && touchDevice.Id == e.TouchDevice.Id)
            {
                TreeView.PreventDrag = false;
            }
        }

        protected void TreeView_OnDrop(object sender, DragEventArgs e)
        {
            UpdateLayout();
        }

        protected void TreeView_OnStylusSystemGesture(object sender, StylusSystemGestureEventArgs e)
        {
            // Ignores gestures from any device other than the recorded touch.
            if (touchDevice == null || null == e?.StylusDevice || e.StylusDevice.Id != touchDevice.Id)
                return;

            if (e.SystemGesture == SystemGesture.HoldEnter)
            {
                TreeView.PreventDrag = false;

                var scrollViewer = GetScrollViewer(TreeView);
                if (scrollViewer != null)
                {
                    // Releasing touch capture and turning off manipulation stops panning, so the
                    // hold becomes a drag of the item under the finger. A point with no item
                    // starts nothing.
                    scrollViewer.ReleaseTouchCapture(touchDevice);
                    scrollViewer.IsManipulationEnabled = false;
                    var border = GetBorder(scrollViewer);
                    if (border != null)
                        border.IsManipulationEnabled = false;

                    var item = TreeView.GetItemContainerAt(e.GetPosition(TreeView));
                    item?.Node?.StartDrag(item, new[] { item.Node });
                }
            }
        }
    }

}
