/*
 * Handles input on the Home ribbon tab. The constructor gives the font colour picker its automatic
 * colour as the starting command parameter and subscribes to the global ReturnFocus event, whose
 * sender is kept so Enter in the font box can hand focus back. The number-format combo runs its
 * command with "#do#" on Enter or an item click and with "#dont#" on Escape. The styles gallery
 * notes the item selected when a press starts, so releasing on that same item pushes it through
 * the binding again and closes the gallery.
 */
using ExcelApp;
using MiraLor.Controls;
using MiraLor.Controls.Ribbon;
using MiraLor.ResourceManagement;
using MiraLor.ResourceManagement.ControlWrappers;
using Spreadsheet;
using Spreadsheet.EventSources;
using Spreadsheet.ViewModels;
using System;
using System.Runtime;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Ribbon;
using System.Windows.Input;
using System.Windows.Threading;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.RibbonView.Primitives;

namespace SpreadsheetApp.Views.Ribbon.Tabs
{
    /// <summary>
    /// Interaction logic for HomeTab.xaml
    /// </summary>
    public partial class HomeTab : OfficeRadRibbonTab
    {
        /// <summary>
        /// Element to refocus after the font box takes Enter; it stays null until a ReturnFocus
        /// event arrives, and while null the main window gets focus instead.
        /// </summary>
        IInputElement returnFocus;

		public HomeTab()
		{
			InitializeComponent();
            FontColorPicker.CommandParameter = FontColorPicker.AutomaticColor;
            GlobalControlEvents.ReturnFocus += GlobalControlEvents_ReturnFocus;
        }

        /// <summary>
        /// A later event replaces the earlier sender, and a sender that isn't an IInputElement sets
        /// the field back to null.
        /// </summary>
        private void GlobalControlEvents_ReturnFocus(object sender, EventArgs e)
        {
            returnFocus = sender as IInputElement;
        }

        private void comboFont_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // The key is not marked handled, so the combo box still receives Enter after focus
            // moves.
            if (e.Key == Key.Return)
            {
                RestoreFocusToSelf(this);
            }
        }

		private void RadRibbonComboBox_PreviewKeyDown(object sender, KeyEventArgs e)
		{
			switch (e.Key)
			{
				case Key.Return:
					// Enter with empty text and a closed list runs nothing and stays unhandled, so
					// it passes on to other handlers.
					if (string.IsNullOrEmpty(NumberFormat_combo.Text) && !NumberFormat_combo.IsDropDownOpen)
						return;
                    // Marking the key handled after closing the list stops later handlers from
                    // acting on the same Enter.
                    NumberFormat_combo.Command.Execute("#do#");
                    NumberFormat_combo.IsDropDownOpen = false;
                    e.Handled = true;
					break;
				case Key.Escape:
					NumberFormat_combo.Command.Execute("#dont#");
                    NumberFormat_combo.IsDropDownOpen = false;
                    e.Handled = true;
					break;
			}
		}

		private void FormatComboItem_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
		{
			// Queued on the dispatcher so the command runs after the current mouse-up handling
			// returns, not inside it.
			Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
		    {
                NumberFormat_combo.Command.Execute("#do#");
            }));
		}

        /// <summary>
        /// The font and fill colour pickers run their command with the colour picked; the font's starts at its
        /// automatic colour (its no-colour choice), the fill's at none (no fill).
        /// </summary>
        private void ColorPicker_SelectedColorChanged(object sender, EventArgs e)
        {
            var picker = (RadColorPicker)sender;
            picker.CommandParameter = picker.SelectedColor;
        }

		private void RadRibbonToggleButton_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			if (sender is ICommandSource commandSource)
			{
				// bool.ToString yields "True", so the command receives that string rather than a
				// bool.
				commandSource.Command.Execute(true.ToString());
				e.Handled = true;
			}
		}

        /// <summary>
        /// Gallery selection at the start of the latest press; set on mouse down and read on
        /// preview mouse up to detect a click on the style that is already selected.
        /// </summary>
        private object prevSelectedItemStyle;

		private void RibbonGalleryImage_MouseDown(object sender, MouseButtonEventArgs e)
		{
			MetaCellStyleItemData item;
			// Only presses promoted from a stylus or touch device are taken over; ordinary mouse
			// presses reach the gallery untouched. The new selection is set at ApplicationIdle
			// priority, after pending input and layout work.
			if (e.StylusDevice != null)
			{
				if (sender is FrameworkElement elem)
				{
					item = elem.DataContext as MetaCellStyleItemData;
                    prevSelectedItemStyle = StylesRibbonGallery.SelectedItem;
                    if (StylesRibbonGallery.SelectedItem != item)
						StylesRibbonGallery.Dispatcher.BeginInvoke(DispatcherPriority.ApplicationIdle, (Action)delegate {
							StylesRibbonGallery.SelectedItem = item;
						});
				}
				e.Handled = true;
			}
		}

		private void Image_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			e.Handled = true;
		}

		private void RibbonGalleryPanel_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			// Reselecting the current style changes nothing, so the binding would not update on
			// its own: with style A selected, pressing and releasing on A leaves both values A,
			// and UpdateSource pushes A again before the gallery closes.
			if(prevSelectedItemStyle == StylesRibbonGallery.SelectedItem && prevSelectedItemStyle != null)
            {
                StylesRibbonGallery.GetBindingExpression(ItemsControlSelector.SelectedItemProperty).UpdateSource();
                StylesRibbonGallery.ClosePopup();
                StylesRibbonGallery.IsOpen = false;
            }
				
		}

        private void RibbonGalleryPanel_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
			prevSelectedItemStyle = StylesRibbonGallery.SelectedItem; 
        }

        private void RibbonGalleryPanel_MouseUp(object sender, MouseButtonEventArgs e)
        {
			e.Handled = true;
        }

        public void RestoreFocusToSelf(object self)
        {
            if (returnFocus != null)
            {
                returnFocus.Focus();
            }
            else
            {
                Application.Current.MainWindow.Focus();
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);
        }
    }
}
