/*
 * Code-behind for an items control that shows autocorrect menu items and dropdown buttons, sets
 * them up from their view models, and positions their popups. After a menu item or dropdown click
 * it brings the main window back to the foreground if another window is active. A preview
 * mouse-down opens a closed dropdown and sets a flag, so the matching mouse-up is swallowed too
 * and the Fluent button cannot act on it. Two placement callbacks put popups either just below
 * their target or at the target's own offset.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Fluent;
using MiraLor;

namespace WordApp
{
    public partial class AutoCorrectIndicatorView : ItemsControl
    {
        /// <summary>
        /// Set only when PreviewMouseDown opened the dropdown and handled the event; the next
        /// PreviewMouseUp reads it, handles that event as well and clears it.
        /// </summary>
        private bool isPreviewMouseDownHandled;

        public AutoCorrectIndicatorView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Copies the header from a MenuItemViewModel and focuses the item when the view model asks
        /// for it; items whose DataContext is not that view model still get the click handler.
        /// </summary>
        private void MenuItem_Loaded(object sender, RoutedEventArgs e)
        {
            var menuItem = sender as Fluent.MenuItem;
            if (menuItem != null)
            {
                var menuItemVM = menuItem.DataContext as MenuItemViewModel;
                if (menuItemVM != null)
                {
                    menuItem.Header = menuItemVM.Header;

                    if (menuItemVM.ShouldBeSelectedWhenDisplayed)
                    {
                        menuItem.Focus();
                    }
                }

                // Loaded can fire again when an item is reloaded, so removing the handler before
                // adding it keeps exactly one subscription per item.
                menuItem.PreviewMouseUp -= MenuItem_Click;
                menuItem.PreviewMouseUp += MenuItem_Click;
            }
        }

        private void MenuItem_Click(object sender, RoutedEventArgs e)
        {
            FocusMainWindowIfNecessary();
        }

        /// <summary>
        /// Focus is set only when Activate reports success, and nothing happens if the main window
        /// is already active.
        /// </summary>
        private void FocusMainWindowIfNecessary()
        {
            Window mainWindow = EldaNix.Current.MainWindow;
            if (!mainWindow.IsActive)
            {
                if (mainWindow.Activate())
                {
                    mainWindow.Focus();
                }
            }
        }

        /// <summary>
        /// Marking right-button preview events handled stops them before they reach the elements
        /// under the mouse.
        /// </summary>
        private void BlockPreviewMouseRightButton(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }

        private void toolBarPopup_Loaded(object sender, RoutedEventArgs e)
        {
            var popup = sender as Popup;
            if (popup != null)
            {
                popup.Placement = PlacementMode.Custom;
                popup.CustomPopupPlacementCallback = PlacePopup;
            }

        }

        /// <summary>
        /// Puts the popup's top-left corner at the target's left edge plus offset.X and at its
        /// bottom edge plus offset.Y; for example, a target 24 high with offset (0,0) gives (0,24),
        /// directly below the target.
        /// </summary>
        private CustomPopupPlacement[] PlacePopup(Size popupSize,
            Size targetSize, Point offset)
        {
            CustomPopupPlacement placement1 =
                new CustomPopupPlacement(new Point(offset.X, targetSize.Height + offset.Y), PopupPrimaryAxis.Horizontal);

            return new CustomPopupPlacement[] { placement1 };
        }

        private void FormattingPopup_Loaded(object sender, RoutedEventArgs e)
        {
            var popup = sender as Popup;
            if (popup != null)
            {
                popup.Placement = PlacementMode.Custom;
                popup.CustomPopupPlacementCallback = FormattingPlacePopup;
            }
        }

        /// <summary>
        /// Uses the offset unchanged, so with offset (0,0) the popup's top-left corner sits on the
        /// target's top-left and covers the target.
        /// </summary>
        private CustomPopupPlacement[] FormattingPlacePopup(Size popupSize,
            Size targetSize, Point offset)
        {
            CustomPopupPlacement placement1 =
                new CustomPopupPlacement(offset, PopupPrimaryAxis.Horizontal);

            return new CustomPopupPlacement[] { placement1 };
        }

        private void DropDownButton_MouseLeave(object sender, MouseEventArgs e)
        {
            var dropDownButton = sender as DropDownButton;
            if (dropDownButton != null)
            {
                if (dropDownButton.IsDropDownOpen)
                {
                    dropDownButton.IsDropDownOpen = false;
                }

            }
        }

        /// <summary>
        /// The main window is refocused on every release, but the event is handled only after a
        /// mouse-down that opened the dropdown.
        /// </summary>
        private void DropDownButton_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            FocusMainWindowIfNecessary();
            if (isPreviewMouseDownHandled)
            {
                e.Handled = true;
                isPreviewMouseDownHandled = false;
            }
        }

        private void DropDownButton_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var dropDownButton = sender as DropDownButton;
            // Don't open the dropdown if it's already open.
            // This is to compensate the Fluent.DropDownButton behavior of closing the dropdown on PreviewMouseDown.
            if (dropDownButton != null && !dropDownButton.IsDropDownOpen)
            {
                // The condition above guarantees the dropdown is closed, so this always opens it.
                dropDownButton.IsDropDownOpen = !dropDownButton.IsDropDownOpen;
                e.Handled = true;
                isPreviewMouseDownHandled = true;
            }
        }

    }
}
