/*
 * Routes keyboard and mouse input from a Telerik ribbon to its number-format combo box and its
 * cell-style gallery. The number-format combo's command gets "#do#" to apply and "#dont#" to
 * cancel. The gallery handlers record the selected item when a press starts. If the release finds
 * the same item still selected, the handlers push it to its binding source and close the popup
 * anyway. When the last group's layout produces its separator border, that border is hidden.
 */
using Spreadsheet.ViewModels;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Windows.Controls;

namespace SpreadsheetApp
{
    using System;
    using Telerik.Windows.Controls.RibbonView.Primitives;

    /// <summary>
    /// Interaction logic for SheetRadRibbonView.xaml
    /// </summary>
    public partial class SheetRadRibbonView : RadRibbonView
    {
        private object prevSelectedItemStyle;

        public SheetRadRibbonView()
        {
            InitializeComponent();

            // LayoutUpdated can fire many times, so the handler keeps looking for the border on
            // each pass.
            LastGroup.LayoutUpdated += LastGroup_LayoutUpdated;
        }

        private void LastGroup_LayoutUpdated(object sender, EventArgs e)
        {
            var separatorBorder = LastGroup.ChildrenOfType<System.Windows.Controls.Border>().FirstOrDefault(b => b.Name == "SeparatorBorder");
            if (separatorBorder != null)
            {
                separatorBorder.Visibility = Visibility.Hidden;
                // Unsubscribing once the border is found stops the visual-tree search from running
                // on every later layout pass.
                LastGroup.LayoutUpdated -= LastGroup_LayoutUpdated;
            }
        }

        private void comboFont_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Return in the font combo moves focus to the main window, so keyboard focus
                // leaves the combo box.
                MiraLor.EldaNix.Current.MainWindow.Focus();
            }
        }

        protected override void OnKeyUp(System.Windows.Input.KeyEventArgs e)
        {
            base.OnKeyUp(e);
        }

        private void RadRibbonComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Return:
                    // Return applies the format only when text was typed or the drop-down is open.
                    // Otherwise the key is left unhandled and keeps routing.
                    if (!string.IsNullOrEmpty(NumberFormat_combo.Text) || NumberFormat_combo.IsDropDownOpen)
                    {
                        NumberFormat_combo.Command.Execute("#do#");
                        NumberFormat_combo.IsDropDownOpen = false;
                        e.Handled = true;
                    }
                    break;
                // Escape cancels on every press and closes the drop-down, whatever the text.
                case Key.Escape:
                    NumberFormat_combo.Command.Execute("#dont#");
                    NumberFormat_combo.IsDropDownOpen = false;
                    e.Handled = true;
                    break;
                default:
                    return;
            }
        }

        private void FormatComboItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // The apply command is queued on the dispatcher, so it runs after this mouse-up
            // handler returns rather than inside it.
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, (Action)delegate
            {
                NumberFormat_combo.Command.Execute("#do#");
            });
        }

        private void RadRibbonToggleButton_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            ICommandSource b = sender as ICommandSource;
            if (b != null)
            {
                // A double click runs the button's command with the string "True".
                b.Command.Execute(true.ToString());
                e.Handled = true;
            }
        }

        private void RibbonGalleryImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only stylus presses are handled here. The new selection is set at ApplicationIdle
            // priority, and the previous selection is kept for the panel's mouse-up check.
            if (e.StylusDevice != null)
            {
                FrameworkElement el = sender as FrameworkElement;
                MetaCellStyleItemData item = el.DataContext as MetaCellStyleItemData;
                prevSelectedItemStyle = this.StylesRibbonGallery.SelectedItem;
                if (StylesRibbonGallery.SelectedItem != item)
                {
                    StylesRibbonGallery.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle,
                        (Action)delegate
                        {
                            StylesRibbonGallery.SelectedItem = item;
                        }
                    );
                }
                e.Handled = true;
            }
        }

        private void Image_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Marking the release handled keeps it from reaching the image's parents.
            e.Handled = true;
        }

        private void RibbonGalleryPanel_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // A release on the style that was already selected changes nothing, so no binding
            // update would fire. Calling UpdateSource forces the style to be applied again before
            // the popup is closed.
            if (prevSelectedItemStyle == StylesRibbonGallery.SelectedItem && prevSelectedItemStyle != null)
            {
                StylesRibbonGallery.GetBindingExpression(RadRibbonGallery.SelectedItemProperty).UpdateSource();
                StylesRibbonGallery.ClosePopup();
                StylesRibbonGallery.IsOpen = false;
            }
        }

        private void RibbonGalleryPanel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // The selection saved here is compared against the selection on mouse-up.
            prevSelectedItemStyle = StylesRibbonGallery.SelectedItem;
        }

        private void RibbonGalleryPanel_MouseUp(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
        }
    }
}
