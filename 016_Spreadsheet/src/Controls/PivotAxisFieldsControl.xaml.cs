/*
 * Shows one pivot axis's fields in a list box and passes reorder, remove, move-to-axis and
 * settings commands to the AxisFieldsViewModel in DataContext, turning list positions into
 * indices. It is also a drag source and drop target. A left press records a start point, and
 * moving 4 units or more starts a drag that carries the source item and the document id. DragEnter
 * picks Move or None by comparing ids, DragOver scrolls and places the drop indicator, and Drop
 * works out an insert index and hands the field to the view model. The drag handlers share
 * _initialDragPoint, _ddEffect, _dragCursor and _lastScrollTime, so they rely on the event order
 * press, move, enter, over, drop.
 */
using Spreadsheet.Utils;
using Spreadsheet.ViewModels.Dialogs;
using Spreadsheet.ViewModels.SideBars.PivotTables;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Collections.Generic;
using Spreadsheet.Dialogs;
using Spreadsheet.Views;
using QuareFen.Wpf.Controls;

namespace Spreadsheet.Controls
{
    /// <summary>
    /// Interaction logic for PivotAxisFieldsControl.xaml
    /// </summary>
    public partial class PivotAxisFieldsControl : UserControl
    {
        #region Private members

        /// <summary>
        /// Preview window that follows the pointer during a drag started here; created in
        /// MouseMove, shown on each GiveFeedback, and closed when DoDragDrop returns or when the
        /// drag is cancelled.
        /// </summary>
        private Utils.PreviewCursor _dragCursor;
        /// <summary>
        /// Document id read once at construction and attached to every drag started from this list,
        /// so the receiving list can tell whether the drag came from the same document.
        /// </summary>
        private string _myDocId;
        /// <summary>
        /// Effect chosen in DragEnter and reused by every DragOver until DragLeave resets it to
        /// None.
        /// </summary>
        private DragDropEffects _ddEffect;
        /// <summary>
        /// Time of the last auto-scroll step, so a drag held near an edge scrolls at most once per
        /// 200 ms.
        /// </summary>
        private DateTime _lastScrollTime;
        /// <summary>
        /// Position of the last left press, relative to the list box; while null no drag can start,
        /// and it is cleared after each completed drag.
        /// </summary>
        private Point? _initialDragPoint;

        #endregion

        static PivotAxisFieldsControl()
        {
            // Gives every instance the same default automation id without setting it in markup.
            AutomationProperties.AutomationIdProperty.OverrideMetadata(typeof(PivotAxisFieldsControl), 
                new FrameworkPropertyMetadata("PivotAxisFieldsGroup"));
        }

        public PivotAxisFieldsControl()
        {
            InitializeComponent();
            // DragEnter compares the incoming id with a fresh GetDocId call, not with this stored
            // value.
            _myDocId = ExcelLibInterop.ExcelLib.GetDocId();
        }

        private void MoveUp_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The command parameter is the field's data item, so its position in Items is the
            // source index; an item at 3 moves to 2.
            int oldIndex = FieldsListBox.Items.IndexOf(e.Parameter);
            (DataContext as AxisFieldsViewModel)?.MoveFieldTo(oldIndex, oldIndex - 1);
            e.Handled = true;
        }

        private void MoveUp_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            // Disabled only when the parameter is the first item.
            e.CanExecute = FieldsListBox.Items != null && FieldsListBox.Items.IndexOf(e.Parameter) != 0;
        }

        private void MoveDown_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // An item at 3 moves to 4.
            int oldIndex = FieldsListBox.Items.IndexOf(e.Parameter);
            (DataContext as AxisFieldsViewModel)?.MoveFieldTo(oldIndex, oldIndex + 1);
            e.Handled = true;
        }

        private void MoveDown_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            // Disabled only when the parameter is the last item.
            e.CanExecute = FieldsListBox.Items != null &&
                FieldsListBox.Items.IndexOf(e.Parameter) != FieldsListBox.Items.Count - 1;
        }

        private void MoveToStart_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The item is moved to index 0 regardless of its current position.
            int oldIndex = FieldsListBox.Items.IndexOf(e.Parameter);
            (DataContext as AxisFieldsViewModel)?.MoveFieldTo(oldIndex, 0);
            e.Handled = true;
        }

        private void MoveToStart_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            e.CanExecute = FieldsListBox.Items != null && FieldsListBox.Items.IndexOf(e.Parameter) != 0;
        }

        private void MoveToEnd_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The target is the last index; with 5 items, the item at 1 moves to 4.
            int oldIndex = FieldsListBox.Items.IndexOf(e.Parameter);
            (DataContext as AxisFieldsViewModel)?.MoveFieldTo(oldIndex, FieldsListBox.Items.Count - 1);
            e.Handled = true;
        }

        private void MoveToEnd_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            e.CanExecute = FieldsListBox.Items != null &&
                FieldsListBox.Items.IndexOf(e.Parameter) != FieldsListBox.Items.Count - 1;
        }

        private void RemoveField_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            int index = FieldsListBox.Items.IndexOf(e.Parameter);
            (DataContext as AxisFieldsViewModel)?.DeleteField(index, true);
            e.Handled = true;
        }

        private void RemoveField_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            // Enabled whenever Items exists; no check is made on the particular field.
            e.CanExecute = FieldsListBox.Items != null;
        }

        private void MoveToValues_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            (DataContext as AxisFieldsViewModel)?.MoveToValues(e.Parameter as AxisField);
            e.Handled = true;
        }

        private void MoveToValues_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            var axisFields = DataContext as AxisFieldsViewModel;
            // Checks the selected item, not the command parameter, and disables the command when
            // the selection is already a values field; with no selection the null-conditional
            // gives null, which passes the != true test.
            e.CanExecute = axisFields != null &&
                axisFields.CanMoveToValues(FieldsListBox.ItemsSource) &&
                (FieldsListBox.SelectedItem as AxisField)?.IsValuesField != true;
        }

        private void MoveToRows_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            (DataContext as AxisFieldsViewModel)?.MoveToRowLabels(e.Parameter as AxisField);
            e.Handled = true;
        }

        private void MoveToRows_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            var axisFields = DataContext as AxisFieldsViewModel;
            // Whether the move is allowed is decided by the view model from the whole ItemsSource.
            e.CanExecute = axisFields != null && axisFields.CanMoveToRowLabels(FieldsListBox.ItemsSource);
        }

        private void MoveToColumns_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            (DataContext as AxisFieldsViewModel)?.MoveToColumnLabels(e.Parameter as AxisField);
            e.Handled = true;
        }

        private void MoveToColumns_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            var axisFields = DataContext as AxisFieldsViewModel;
            e.CanExecute = axisFields != null && axisFields.CanMoveToColumnLabels(FieldsListBox.ItemsSource);
        }

        private void MoveToFilters_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            (DataContext as AxisFieldsViewModel)?.MoveToFilters(e.Parameter as AxisField);
            e.Handled = true;
        }

        private void MoveToFilters_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            var axisFields = DataContext as AxisFieldsViewModel;
            // Same rule as MoveToValues: filters cannot receive the selected values field.
            e.CanExecute = axisFields != null &&
                axisFields.CanMoveToFilters(FieldsListBox.ItemsSource) &&
                (FieldsListBox.SelectedItem as AxisField)?.IsValuesField != true;
        }

        private void FieldSettings_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Opens a modal settings dialog built from the parameter field and the axis's full
            // field list. The field is replaced with dlgVM.Result only when ShowDialog returns
            // true; a false or null result leaves it unchanged.
            e.Handled = true;
            AxisFieldsViewModel axisFields = DataContext as AxisFieldsViewModel;
            var dlgVM = new PivotValueFieldSettingsDialogViewModel(e.Parameter as AxisField, axisFields.Fields);
            PivotValueFieldSettingsDialog dlg = new PivotValueFieldSettingsDialog() { DataContext = dlgVM };
            bool? dialogResult = dlg.ShowDialog();
            if (dialogResult.GetValueOrDefault(false))
            {
                (DataContext as AxisFieldsViewModel).ReplaceField(e.Parameter as AxisField, dlgVM.Result);
            }
        }

        private void FieldSettings_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            AxisFieldsViewModel axisFields = DataContext as AxisFieldsViewModel;
            // Requires an axis with settings that is not deferring updates.
            e.CanExecute = axisFields != null && axisFields.HasSettings && !axisFields.DefersUpdates;
        }

        private void FieldsListBox_MouseMove(object sender, MouseEventArgs e)
        {
            // Prevent dragging from any other place than selected items inside the list
            // and prevent dragging if user is just trying to select multiple items
            if (e.LeftButton != MouseButtonState.Pressed || !_initialDragPoint.HasValue)
            {
                return;
            }
            // Uses distance from the press point as the drag threshold; a press at (10,10) and a
            // move to (12,13) gives about 3.6, so no drag, while (13,14) gives 5 and starts one.
            Point current = e.GetPosition(FieldsListBox);
            Vector? diff = current - _initialDragPoint;
            if ((diff?.Length ?? 0) < 4) return;

            // Hit-tests the original press point, not the current one, so the item under the press
            // is dragged even after the pointer has moved onto a neighbour.
            HitTestResult r = VisualTreeHelper.HitTest(FieldsListBox, _initialDragPoint.Value);
            ListBoxItem clickedItem = r?.VisualHit?.FindParent<ListBoxItem>();
            if (clickedItem != null)
            {
                // The payload carries the list, the item container and its index under the
                // PivotField format, plus this document's id under the AppId format that DragEnter
                // checks.
                DataObject data = new DataObject();
                data.SetData("Quarefen.Sheets.PivotField", new ListBoxDragSourceInfo
                {
                    Source = FieldsListBox,
                    SourceItem = clickedItem,
                    Index = FieldsListBox.Items.IndexOf(clickedItem.DataContext)
                });
                data.SetData("Quarefen.Sheets.AppId", _myDocId);

                // The drag visual is a label with the field's DisplayName, styled from the
                // control's resources and wrapped in a preview cursor.
                var drag = new Label() { Content = (clickedItem.DataContext as AxisField).DisplayName };
                drag.Style = this.Resources["DragVisualStyle"] as Style;
                _dragCursor = new PreviewCursor(drag);
                try
                {
                    // DoDragDrop blocks until the drop or cancel. Exceptions are swallowed so the
                    // cleanup below always runs.
                    DragDrop.DoDragDrop(FieldsListBox, data, DragDropEffects.All);
                }
                catch
                {
                }
                // Closes the preview and clears the press point, so a later move without a new
                // press does not start a second drag.
                _dragCursor?.Close();
                _dragCursor = null;
                _initialDragPoint = null;
                e.Handled = true;
            }
        }

        private void FieldsListBox_DragOver(object sender, DragEventArgs e)
        {
            // The indicator and auto-scroll run only when DragEnter accepted the data; Effects
            // still reports the stored effect either way.
            if (_ddEffect != DragDropEffects.None)
            {
                UpdateDropIndicator(e);
            }
            e.Effects = _ddEffect;
            e.Handled = true;
        }

        private void FieldsListBox_Drop(object sender, DragEventArgs e)
        {
            // Only payloads in the PivotField format are accepted; anything else reports None.
            if (e.Data.GetDataPresent("Quarefen.Sheets.PivotField"))
            {
                ListBoxDragSourceInfo info = e.Data.GetData("Quarefen.Sheets.PivotField") as ListBoxDragSourceInfo;
                Point dragPos = e.GetPosition(FieldsListBox);
                HitTestResult r = VisualTreeHelper.HitTest(FieldsListBox, dragPos);
                ListBoxItem targetItem = r?.VisualHit?.FindParent<ListBoxItem>();
                int targetIndex;
                if (targetItem != null)
                {
                    // Dropping on the upper half inserts before the item and the lower half after
                    // it; pointer in the lower half of index 2 gives 3. Off any item the index is
                    // Count, which appends.
                    bool drop_in_first_half = (e.GetPosition(targetItem).Y < targetItem.ActualHeight / 2);
                    targetIndex = FieldsListBox.Items.IndexOf(targetItem.DataContext) + (drop_in_first_half ? 0 : 1);
                }
                else
                {
                    targetIndex = FieldsListBox.Items.Count;
                }

                List<AxisField> newFields = new List<AxisField>();
                // A PivotField source is turned into a new AxisField that defaults to Sum when
                // numeric and Count otherwise; an AxisField source is passed as it is.
                PivotField pivotField = (info.SourceItem as FrameworkElement).DataContext as PivotField;
                if (pivotField != null)
                {
                    newFields.Add(new AxisField()
                    {
                        Index = pivotField.Index.ToString(),
                        Name = pivotField.Name,
                        SubtotalKind = pivotField.IsNumeric ? ExcelLibInterop.SubtotalType.xlSum : ExcelLibInterop.SubtotalType.xlCount,
                        NumberFormat = pivotField.NumberFormat
                    });
                }
                else
                {
                    newFields.Add((info.SourceItem as FrameworkElement).DataContext as AxisField);
                }

                (DataContext as AxisFieldsViewModel)?.Drop(newFields, targetIndex);

                e.Effects = DragDropEffects.Move;
                e.Handled = true;
            }
            else
            {
                e.Effects = DragDropEffects.None;
                e.Handled = true;
            }
            // Hidden after every drop, accepted or not, since DragLeave is not the path taken
            // after a drop.
            dropIndicator.Visibility = Visibility.Collapsed;
        }

        private void UpdateDropIndicator(DragEventArgs e)
        {
            Point dragPos = e.GetPosition(FieldsListBox);

            // Auto-scroll is throttled to one line per 200 ms and happens only within 20 units of
            // the list's bottom or top edge.
            if (DateTime.Now - _lastScrollTime > TimeSpan.FromMilliseconds(200))
            {
                _lastScrollTime = DateTime.Now;
                // Uses the first ScrollViewer found among the control's descendants; if there is
                // none, scrolling is skipped.
                var scrollViewer = this.ChildrenOfType<ScrollViewer>().FirstOrDefault();
                if (scrollViewer != null)
                {
                    if (FieldsListBox.ActualHeight - dragPos.Y < 20)
                    {
                        scrollViewer.LineDown();
                    }
                    else if (dragPos.Y < 20)
                    {
                        scrollViewer.LineUp();
                    }
                }
            }

            HitTestResult r = VisualTreeHelper.HitTest(FieldsListBox, dragPos);
            ListBoxItem targetItem = r?.VisualHit?.FindParent<ListBoxItem>();
            if (targetItem != null)
            {
                Point posOverItem = e.GetPosition(targetItem);
                bool dropInFirstHalf = posOverItem.Y < targetItem.ActualHeight / 2;
                // Maps the item's top or bottom edge into list-box coordinates through screen
                // space; an item whose top is at 40 with height 20, hovered in its lower half,
                // puts the indicator at 60.
                Point pos = FieldsListBox.PointFromScreen(targetItem.PointToScreen(new Point(0,
                    dropInFirstHalf ? 0 : targetItem.ActualHeight)));
                dropIndicator.RenderTransform = new System.Windows.Media.TranslateTransform(0, pos.Y);
            }
            else if (FieldsListBox.Items.Count > 0)
            {
                /// Fringe case: because of the margin around items, you can drag outside the FieldsListBox
                /// but still hit an item and trigger the DragOver event
                /// To Simulate a drop AFTER the last one, show the indcator under the last item
                ListBoxItem lastItem = FieldsListBox.ItemContainerGenerator.ContainerFromIndex(FieldsListBox.Items.Count - 1) as ListBoxItem;
                Point pos = FieldsListBox.PointFromScreen(lastItem.PointToScreen(new Point(0,
                       lastItem.ActualHeight)));
                dropIndicator.RenderTransform = new System.Windows.Media.TranslateTransform(0, pos.Y);
            }
            else
            {
                /// If you are over the list with no items (fringe case mentioned already)
                /// Show the indicator at the top
                dropIndicator.RenderTransform = new System.Windows.Media.TranslateTransform(0, 0);
            }
        }

        private void FieldsListBox_DragEnter(object sender, DragEventArgs e)
        {
            // The drag is accepted as Move only when its id matches the current document and it
            // carries the PivotField format.
            if (DragAndDropUtils.GetExternalAppId(e.Data) == ExcelLibInterop.ExcelLib.GetDocId() &&
                e.Data.GetDataPresent("Quarefen.Sheets.PivotField"))
            {
                _ddEffect = DragDropEffects.Move;
            }
            else
            {
                _ddEffect = DragDropEffects.None;
            }
            e.Effects = _ddEffect;

            if (_ddEffect == DragDropEffects.Move)
            {
                dropIndicator.RenderTransformOrigin = new Point(0, 0);
                // The indicator is as wide as the items panel, or 0 when no panel named ItemsPanel
                // is found.
                dropIndicator.Width = FieldsListBox.FindChild<StackPanel>("ItemsPanel")?.ActualWidth ?? 0;
                dropIndicator.Visibility = Visibility.Visible;
            }
        }

        private void FieldsListBox_DragLeave(object sender, DragEventArgs e)
        {
            // Resetting the effect stops later DragOver calls from moving the indicator until a
            // new DragEnter.
            _ddEffect = DragDropEffects.None;
            dropIndicator.Visibility = Visibility.Collapsed;
        }

        private void FieldsListBox_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Records every left press, even on empty space; MouseMove's hit-test later rejects
            // presses that are not over an item.
            _initialDragPoint = e.GetPosition(FieldsListBox);
        }

        private void OnQueryContinueDrag(object sender, QueryContinueDragEventArgs e)
        {
            // On cancel or Escape the preview is closed early; the null check in MouseMove's
            // cleanup then skips a second close.
            if (e.Action == DragAction.Cancel || e.EscapePressed)
            {
                _dragCursor?.Close();
                _dragCursor = null;
            }
        }

        private void FieldsListBox_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // Called repeatedly while dragging, so the preview keeps following the pointer.
            _dragCursor?.Show(true);
        }
    }
}
