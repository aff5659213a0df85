/*
 * Runs the Home ribbon tab's control events. A shape picked in the shapes gallery is passed to the
 * insert command, and the gallery selection is then cleared. The style gallery handlers share
 * prevSelectedItemStyle: a press records the current selection, and a left release that leaves it
 * unchanged re-sends the binding and runs the gallery command with a wrapped parameter. Stylus
 * presses set the selection at press time, and a double-click on the paste toggle runs
 * "KeepFormatPaste".
 */
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Input;
using System.Windows.Markup;
using MiraLor;
using MiraLor.Controls.Ribbon;
using Telerik.Windows;
using Telerik.Windows.Controls;
using Telerik.Windows.Controls.RibbonView;

namespace WordApp.Views.Ribbon.Tabs
{
	public partial class HomeTab : OfficeRadRibbonTab, IComponentConnector, IStyleConnector
	{
		/// <summary>
		/// Style gallery selection captured on a press, compared on the following left release.
		/// </summary>
		private object prevSelectedItemStyle;

		public HomeTab()
		{
			InitializeComponent();
		}

		/// <summary>The shape chosen in the Insert group's gallery is inserted by the window's InsertShape, its type the parameter.</summary>
		private void ShapesGallery_ShapeSelectionChanged(object sender, MiraLor.Controls.InsertAutoShapeEventArgs e)
		{
			// The selection is set back to null after inserting, so the gallery holds no selected
			// shape afterwards.
			WordCommands.InsertShape.Execute(e.ShapeType, this);
			((MiraLor.Controls.ShapesGallery)sender).SelectedItem = null;
		}

		private void PasteOptions_Loaded(object sender, RoutedEventArgs e)
		{
			(base.DataContext as WordDocumentViewModel)?.ActiveViewModel?.NotifyPasteTypes();
		}

		private void RibbonGalleryPanel_MouseDown(object sender, MouseButtonEventArgs e)
		{
			if (e.ChangedButton == MouseButton.Left)
			{
				prevSelectedItemStyle = xOfficeRibbonGallery.SelectedItem;
			}
		}

		private void RibbonGalleryPanel_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			// Runs only when a left click leaves a non-null selection unchanged, for example when
			// the style that is already selected is clicked again.
			if (e.ChangedButton == MouseButton.Left && prevSelectedItemStyle == xOfficeRibbonGallery.SelectedItem && prevSelectedItemStyle != null)
			{
				// Pushes SelectedItem to its bound source before the command runs, and the popup
				// closes only after the command.
				xOfficeRibbonGallery.GetBindingExpression(OfficeRibbonGallery.SelectedItemProperty).UpdateSource();
				xOfficeRibbonGallery.Command?.Execute(new ForceStyleChangedCommandParameterWrapper(xOfficeRibbonGallery.CommandParameter));
				xOfficeRibbonGallery.ClosePopup();
			}
		}

		private void RadGalleryItem_MouseDown(object sender, MouseButtonEventArgs e)
		{
			// Only stylus presses get here; the selection is set now, so the later release
			// compares against the value from before this press.
			if (e.StylusDevice != null)
			{
				StyleListItem item = (sender as FrameworkElement).DataContext as StyleListItem;
				prevSelectedItemStyle = xOfficeRibbonGallery.SelectedItem;
				if (xOfficeRibbonGallery.SelectedItem != item)
				{
					xOfficeRibbonGallery.SelectedItem = item;
				}
			}
		}

		private void RadRibbonToggleButton_MouseDoubleClick(object sender, MouseButtonEventArgs e)
		{
			(sender as RadRibbonToggleButton).IsChecked = true;
			(sender as RadRibbonToggleButton).Command.Execute("KeepFormatPaste");
			// Marking the event handled keeps the double-click from being processed further.
			e.Handled = true;
		}
	}
}
