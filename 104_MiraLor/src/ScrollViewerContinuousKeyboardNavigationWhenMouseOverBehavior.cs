/*
 * Lets the Up and Down keys keep moving through a Fluent menu item's scrolled list while the mouse
 * pointer rests over it. A key press over the scroll area sets fromKeyboard and subscribes both
 * ScrollChanged and a mouse-move handler. Each scroll then turns off hit testing on the scroll
 * viewer, so the item under the still pointer cannot take the highlight as content slides beneath
 * it. The next real mouse move is marked handled once through fromKeyboard, and hit testing is
 * turned back on. Grouping items find their viewer through GetScrollViewer, and other items
 * through the first popup's PART_ScrollViewer.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Fluent;
using Microsoft.Xaml.Behaviors;
using QuareFen.Wpf.Controls;
using MenuItem = Fluent.MenuItem;

namespace MiraLor
{
    public class ScrollViewerContinuousKeyboardNavigationWhenMouseOverBehavior : Behavior<MenuItem>
    {
        #region Properties

        /// <summary>
        /// Set by an Up or Down press over the scroll area and cleared by the first mouse move
        /// afterwards.
        /// </summary>
        private bool fromKeyboard;

        /// <summary>
        /// The scroll viewer whose ScrollChanged was subscribed after a key scroll, if any.
        /// </summary>
        private ScrollViewer subscribedScrollViewer;

        #endregion

        #region Life Cycle

        protected override void OnAttached()
        {
            base.OnAttached();

            var item = AssociatedObject;
            if (item != null)
            {
                // The key handler is chosen by IsGrouping at attach time, and OnDetaching reads
                // the property again to pick which handler to remove.
                if (item.IsGrouping)
                {
                    item.PreviewKeyDown += GroupItem_PreviewKeyDown;
                }
                else
                {
                    item.PreviewKeyDown += Item_PreviewKeyDown;
                }
                item.PreviewMouseMove += PreviewMouseMove;
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            var item = AssociatedObject;
            if (item != null)
            {
                if (item.IsGrouping)
                {
                    item.PreviewKeyDown -= GroupItem_PreviewKeyDown;
                }
                else
                {
                    item.PreviewKeyDown -= Item_PreviewKeyDown;
                }
                item.PreviewMouseMove -= PreviewMouseMove;
                // The two scroll mouse-move handlers are added only after a key press, so both are
                // removed here; removing one that was never added has no effect.
                item.PreviewMouseMove -= GroupScroll_PreviewMouseMove;
                item.PreviewMouseMove -= ItemScroll_PreviewMouseMove;
            }
            if (subscribedScrollViewer != null)
            {
                // Only the last viewer subscribed is remembered, so it is the only one
                // unsubscribed here.
                subscribedScrollViewer.ScrollChanged -= ScrollChanged;
                subscribedScrollViewer = null;
            }
        }

        #endregion

        #region Methods

        private void PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // Marks the first move after keyboard scrolling as handled, so it does not reach later
            // handlers on the route, then returns to normal mouse handling.
            if (sender is MenuItem && fromKeyboard)
            {
                e.Handled = true;
                fromKeyboard = false;
            }
        }


        private void GroupItem_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.OriginalSource is MenuItem)
            {
                if (e.Key == Key.Up || e.Key == Key.Down)
                {
                    var parent = sender as MenuItem;
                    if (parent != null && parent.IsGrouping && parent.IsMouseOver)
                    {
                        fromKeyboard = true;
                        var scrollViewer = parent.GetScrollViewer();
                        // Removing before adding keeps exactly one subscription however many keys
                        // are pressed; the same pattern guards the mouse-move handler below.
                        scrollViewer.ScrollChanged -= ScrollChanged;
                        scrollViewer.ScrollChanged += ScrollChanged;

                        subscribedScrollViewer = scrollViewer;

                        parent.PreviewMouseMove -= GroupScroll_PreviewMouseMove;
                        parent.PreviewMouseMove += GroupScroll_PreviewMouseMove;
                    }
                }
            }
        }

        private void Item_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            var parent = sender as MenuItem;
            if (parent != null)
            {
                // Only the first Popup under the item is searched; if there is none, or its child
                // has no PART_ScrollViewer, the key is ignored.
                var popup = parent.ChildrenOfType<Popup>().ElementAtOrDefault(0);

                var scrollViewer = popup?.Child.FindChild<ScrollViewer>("PART_ScrollViewer");

                if (scrollViewer != null && scrollViewer.IsMouseOver)
                {
                    if (e.Key == Key.Up || e.Key == Key.Down)
                    {
                        fromKeyboard = true;
                        scrollViewer.ScrollChanged -= ScrollChanged;
                        scrollViewer.ScrollChanged += ScrollChanged;

                        subscribedScrollViewer = scrollViewer;

                        parent.PreviewMouseMove -= ItemScroll_PreviewMouseMove;
                        parent.PreviewMouseMove += ItemScroll_PreviewMouseMove;
                    }
                }
            }
        }

        private void ItemScroll_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            var parent = sender as MenuItem;
            if (parent != null && parent.IsSubmenuOpen)
            {
                // Restores the hit testing that ScrollChanged turned off, but only while the
                // submenu is open.
                parent.ChildrenOfType<Popup>().ElementAt(0).Child.FindChild<ScrollViewer>("PART_ScrollViewer").IsHitTestVisible = true;
            }
        }

        private void GroupScroll_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            var parent = sender as MenuItem;
            if (parent != null)
            {
                // The grouping counterpart of the handler above, which turns hit testing back on
                // for the viewer found through GetScrollViewer.
                parent.GetScrollViewer().IsHitTestVisible = true;
            }
        }

        private void ScrollChanged(object sender, ScrollChangedEventArgs e)
        {
            var scrollViewer = sender as ScrollViewer;
            if (scrollViewer != null)
            {
                // With hit testing off, the pointer no longer reaches the items, so scrolling
                // under a still mouse leaves the keyboard choice highlighted.
                scrollViewer.IsHitTestVisible = false;

            }
        }
        #endregion
    }
}
