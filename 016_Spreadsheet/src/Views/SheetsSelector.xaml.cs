/*
 * Code-behind for a horizontal strip of sheet tabs. It sizes the tab list to fit beside its
 * buttons, scrolls the selected tab into view, runs four scroll commands and handles dragging
 * sheets. A left press records a start point, and moving 5 units from it starts a drag that
 * carries this document's id and the sheet name. DragEnter, DragOver and DragLeave read the
 * payload's document id and move a drop indicator. Drop reorders or copies within the same
 * document through a global event, removes a dragged pivot field, or pastes a copy from another
 * document. A style selector colours each tab and picks contrasting text.
 */
using MiraLor;
using Spreadsheet.EventSources;
using Spreadsheet.ViewModels;
using Spreadsheet.Utils;
using Spreadsheet.ViewModels.SideBars.PivotTables;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Linq;
using ExcelLibInterop;
using MiraLor.ResourceManagement;
using QuareFen.Wpf.Controls;
using Point = System.Windows.Point;
using SelectionChangedEventArgs = System.Windows.Controls.SelectionChangedEventArgs;

namespace Spreadsheet.Views
{
    public partial class SheetsSelector : INotifyPropertyChanged
    {
        /// <summary>
        /// Set by Drop when a drop is handled inside this same document; MouseMove reads and clears
        /// it after DoDragDrop returns, so it neither deletes the active sheet nor shows the
        /// locked-feature dialog.
        /// </summary>
        private bool _moveHandled;
        /// <summary>
        /// True from a DragEnter with a recognised payload until DragLeave; GiveFeedback uses it to
        /// choose the cursor.
        /// </summary>
        private bool _dragDropActive;
        /// <summary>
        /// This document's id, refreshed on load, at drag start and lazily in UpdateExternalDocId;
        /// Drop compares it with _externalDocId to tell an internal drop from one coming from
        /// another document.
        /// </summary>
        private string _myDocId;
        private string _externalDocId;

        /// <summary>
        /// Press position relative to SheetSelector; cleared when a drag starts, so one press
        /// starts at most one drag.
        /// </summary>
        private Point? _initialDragPoint;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stays 600 until the first size change recomputes it.
        /// </summary>
        double _sheetsMaxWidth = 600; 
        public double SheetSelectorMaxWidth
        {
            get
            {
                return _sheetsMaxWidth;
            }
            set
            {
                if (value != _sheetsMaxWidth)
                {
                    _sheetsMaxWidth = value;
                    RaisePropertyChanged("SheetSelectorMaxWidth");
                }
            }
        }

        public SheetsSelector()
        {
            InitializeComponent();

            SizeChanged += SheetsSelector_SizeChanged;

            GlobalControlEvents.DocumentLoaded += GlobalControlEvents_DocumentLoaded;
        }

        void GlobalControlEvents_DocumentLoaded(object sender, EventArgs e)
        {
            // Reuses the selection handler, which ignores its event args, to scroll the selected
            // tab into view.
            ListBoxSelectionChanged(sender, null);
            _myDocId = ExcelLib.GetDocId();
        }

        void SheetsSelector_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Leaves room for the buttons, the trailing drop area and a 10-unit margin, never
            // below 30; e.g. 800 wide with 120 and 40 of buttons gives 800-120-40-10 = 630.
            SheetSelectorMaxWidth = Math.Max(30, e.NewSize.Width - ButtonContainer.ActualWidth - LastElementDragDrop.ActualWidth - 10);
            SheetSelector?.UpdateLayout();
        }

        void ListBoxSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The null check on SelectedItem already excludes index -1; the count check keeps
            // GetItemAt in range.
            if (SheetSelector.SelectedItem != null && SheetSelector.SelectedIndex < SheetSelector.Items.Count)
            {
                // Lays out first so the selected item has a measured container before scrolling to
                // it.
                SheetSelector.UpdateLayout();
                var item = SheetSelector.Items.GetItemAt(SheetSelector.SelectedIndex);
                SheetSelector.ScrollIntoView(item);
            }
        }       

        void RaisePropertyChanged(string name)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        void SheetSelector_PreviewMouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Commits an in-progress tab rename before the right click goes on.
            if (Keyboard.FocusedElement is TextBox focusedElement && focusedElement.Tag is EditableSheetName editableSheetName)
            {
                editableSheetName.CommitChanges();
            }
        }

        void ScrollToFirstSheet_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ScrollViewer?.ScrollToLeftEnd();
        }

        void ScrollToFirstSheet_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Enabled only when scrolled away from the left edge; with no scroll viewer the offset
            // counts as 0, so the command is disabled.
            e.CanExecute = !((ScrollViewer?.HorizontalOffset ?? 0) == 0);
        }

        void ScrollToNextSheet_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ScrollViewer?.LineRight();
        }

        void ScrollToNextSheet_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Disabled at the right end, where the offset equals ScrollableWidth; with no scroll
            // viewer both sides are null and compare equal, so it is disabled too.
            e.CanExecute = !(ScrollViewer?.ScrollableWidth == ScrollViewer?.HorizontalOffset);
        }

        void ScrollToPreviousSheet_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ScrollViewer?.LineLeft();
        }

        void ScrollToPreviousSheet_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !((ScrollViewer?.HorizontalOffset ?? 0) == 0);
        }

        void ScrollToLastSheet_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            ScrollViewer?.ScrollToRightEnd();
        }

        /// <summary>
        /// Looked up again on each access.
        /// </summary>
        ScrollViewer ScrollViewer => SheetSelector?.GetScrollViewer();

        void ScrollToLastSheet_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = !(ScrollViewer?.ScrollableWidth == ScrollViewer?.HorizontalOffset);
        }

        void ItemsPanel_TouchDown(object sender, TouchEventArgs e)
        {
            if (e.OriginalSource is FrameworkElement element)
            {
                // Touch selects the tab under the finger directly and marks the event handled.
                SheetSelector.SelectedItem = element.DataContext;
                e.Handled = true;
            }
        }

        bool IsCtrlDown => Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);

        void SheetSelector_MouseMove(object sender, MouseEventArgs e)
        {
            var mousePosition = e.GetPosition(SheetSelector);
            // The drag starts only after a 5-unit move from the press point; e.g. a press at
            // (10,5) and a move to (13,9) is exactly 5 and starts it.
            if (e.LeftButton == MouseButtonState.Pressed && _initialDragPoint.HasValue && (mousePosition - _initialDragPoint)?.Length >= 5)
            {
                if (e.OriginalSource is DependencyObject originalSource && originalSource.FindParent<ListBoxItem>() is ListBoxItem originalListBoxItem)
                {
                    // Refreshed so the payload names the current document.
                    _myDocId = ExcelLib.GetDocId();

                    var data = new ExcelDragDropObject();
                    // These formats are what UpdateExternalDocId and Drop look for.
                    data.SetData("Quarefen.Sheets.AppId", _myDocId);
                    data.SetData("Quarefen.Sheets.SheetName", (originalListBoxItem.DataContext as SheetTabItem).Name);

                    _initialDragPoint = default;

                    try
                    {
                        // DoDragDrop blocks until the drop finishes; a drop on this same control
                        // runs Drop inside this call, which may set _moveHandled before the checks
                        // below.
                        var result = DragDrop.DoDragDrop(SheetSelector, data, DragDropEffects.Copy | DragDropEffects.Move | DragDropEffects.Scroll);
                        // No target accepted the drop and it was not handled internally, so the
                        // locked-feature dialog is shown with a source marking a drop outside the
                        // spreadsheet.
                        if (result == DragDropEffects.None && !_moveHandled)
                        {
                            EldaNix.Current.LockedFeaturesDialogService.ShowLockedFeatureDialog("Move or Copy Sheet", triggeredBy: MiraLor.Utils.Analytics.TriggeredBySource.DragAndDropOutsideOfSpreadsheet);
                        }
                        else if (result == DragDropEffects.Move && !_moveHandled)
                        {
                            // Another target accepted a move, so the active sheet is removed here
                            // to complete it.
                            ExcelLib.DeleteActiveSheet();
                        }
                        // Reset so the next drag starts clean.
                        _moveHandled = false;
                    }
                    catch { }
                    e.Handled = true;
                }
            }
        }

        void SheetSelector_GiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            // Unrecognised payloads and Ctrl-copies keep the default cursors; otherwise the custom
            // drag-sheet cursor is shown.
            if (!_dragDropActive)
            {
                e.UseDefaultCursors = true;
            }
            else if (IsCtrlDown)
            {
                e.UseDefaultCursors = true;
            }
            else
            {
                e.UseDefaultCursors = false;
                Mouse.SetCursor(ExcelCursors.DragSheetCursor);
            }
            e.Handled = true;
        }

        void UpdateExternalDocId(IDataObject dataObject)
        {
            if (_myDocId == null)
            {
                _myDocId = ExcelLib.GetDocId();
            }

            _externalDocId = null;

            // A payload counts only if it has AppId and also SheetName or PivotField; otherwise
            // _externalDocId stays null, drag effects become None and Drop does nothing but hide
            // the indicator.
            if (dataObject != null && dataObject.GetDataPresent("Quarefen.Sheets.AppId"))
            {
                if ((dataObject != null && dataObject.GetDataPresent("Quarefen.Sheets.SheetName")) || (dataObject != null && dataObject.GetDataPresent("Quarefen.Sheets.PivotField")))
                {
                    var externalDocId = dataObject.GetData("Quarefen.Sheets.AppId");
                    _externalDocId = externalDocId as string;
                }
            }
        }

        void SheetSelector_DragEnter(object sender, DragEventArgs e)
        {
            UpdateExternalDocId(e.Data);

            if (_externalDocId == null)
            {
                _dragDropActive = false;
                e.Effects = DragDropEffects.None;
            }
            else
            {
                _dragDropActive = true;
                // Ctrl held means copy, otherwise move; DragOver repeats this so pressing or
                // releasing Ctrl mid-drag takes effect.
                e.Effects = IsCtrlDown ? DragDropEffects.Copy : DragDropEffects.Move;

                // The drop indicator is shown only for sheet payloads, not pivot fields.
                if (e.Data.GetDataPresent("Quarefen.Sheets.SheetName"))
                {
                    // Only an X translation is applied later in UpdateDropIndicator, so the origin
                    // is reset to the top-left.
                    dropIndicator.RenderTransformOrigin = new Point(0, 0);
                    dropIndicator.Visibility = System.Windows.Visibility.Visible;

                    UpdateDropIndicator(e);
                }
            }
            e.Handled = true;
        }

        void SheetSelector_DragLeave(object sender, DragEventArgs e)
        {
            UpdateExternalDocId(e.Data);
            _dragDropActive = false;

            dropIndicator.Visibility = System.Windows.Visibility.Collapsed;
            
            e.Handled = true;
        }

        void SheetSelector_DragOver(object sender, DragEventArgs e)
        {
            UpdateExternalDocId(e.Data);

            if (_externalDocId == null)
            {
                e.Effects = DragDropEffects.None;
            }
            else
            {
                e.Effects = IsCtrlDown ? DragDropEffects.Copy : DragDropEffects.Move;

                UpdateDropIndicator(e);
            }
            e.Handled = true;
        }

        /// <summary>
        /// Throttles edge auto-scroll in UpdateDropIndicator.
        /// </summary>
        private DateTime _lastScrollTime = DateTime.MinValue;

        void UpdateDropIndicator(DragEventArgs e)
        {
            if (!e.Data.GetDataPresent("Quarefen.Sheets.SheetName"))
                return;
            
            var cursorPosition = e.GetPosition(SheetSelector);
            // Within 20 units of either edge the strip scrolls one line at most every 200 ms, so
            // holding the cursor near an edge scrolls steadily; the right edge is checked first.
            if (DateTime.Now - _lastScrollTime > TimeSpan.FromMilliseconds(200))
            {
                _lastScrollTime = DateTime.Now;
                
                var scrollViewer = this.ChildrenOfType<ScrollViewer>().FirstOrDefault();
                if (scrollViewer is not null)
                {
                    if (SheetSelector.ActualWidth - cursorPosition.X < 20)
                    {
                        scrollViewer.LineRight();
                    }
                    else if (cursorPosition.X < 20)
                    {
                        scrollViewer.LineLeft();
                    }
                }
            }

            var listBoxItem = VisualTreeHelper.HitTest(SheetSelector, cursorPosition)?.VisualHit?.FindParent<ListBoxItem>();
            if (listBoxItem != null)
            {
                // The left half of the tab puts the indicator on its left edge, the right half on
                // its right edge; e.g. a tab 80 wide hovered at x=30 gets the left edge.
                bool isBefore = e.GetPosition(listBoxItem).X < listBoxItem.ActualWidth / 2;
                if (listBoxItem != null)
                {
                    // Converts the chosen tab edge through screen coordinates into SheetSelector
                    // coordinates; only X is used.
                    var newPosition = SheetSelector.PointFromScreen(listBoxItem.PointToScreen(new Point(isBefore ? 0 : listBoxItem.ActualWidth, 0)));
                    dropIndicator.RenderTransform = new TranslateTransform(newPosition.X, 0d);
                }
            }
        }

        void SheetSelector_Drop(object sender, DragEventArgs e)
        {
            UpdateExternalDocId(e.Data);

            // The payload came from this document: either a pivot field to remove or a sheet to
            // reorder or copy.
            if (_externalDocId == _myDocId)
            {
                if (e.Data.GetDataPresent("Quarefen.Sheets.PivotField"))
                {
                    // Dropping a field in a sheet also should delete it
                    var hasDeletedPivotField = false;
                    // The field is deleted only if the payload is a ListBoxDragSourceInfo whose
                    // source item's DataContext is an AxisField with an owner; changes are applied
                    // only when something was deleted.
                    if (e.Data.GetData("Quarefen.Sheets.PivotField") is ListBoxDragSourceInfo itemSource)
                    {
                        if (((FrameworkElement)(itemSource.SourceItem)).DataContext is AxisField axisField)
                        {
                            if (axisField.Owner != null)
                            {
                                axisField.Owner.DeleteField(axisField, false);
                                hasDeletedPivotField = true;
                            }
                        }
                    }
                    if(hasDeletedPivotField) { 
                        ViewModelsFactory.PivotTableSideBarViewModel.ApplyChanges();
                    }
                    dropIndicator.Visibility = System.Windows.Visibility.Collapsed;
                    e.Handled = true;
                    return;
                }

                // Only a single sheet is carried by the payload.
                var sheetNames = new List<string>() { e.Data.GetData("Quarefen.Sheets.SheetName") as string };
                var position = e.GetPosition(SheetSelector);

                int index;
                if (VisualTreeHelper.HitTest(SheetSelector, position)?.VisualHit?.FindParent<ListBoxItem>() is ListBoxItem listBoxItem)
                {
                    bool isBefore = e.GetPosition(listBoxItem).X < listBoxItem.ActualWidth / 2;
                    // With tabs A,B,C: the right half of B gives 1, then ++ makes 2 (after B); the
                    // left half of B gives 0, then 1 (before B); the left half of A gives -1 and
                    // falls back to the side rule below. A DataContext that is not a SheetTabItem
                    // also gives a negative index and falls back.
                    index = SheetSelector.Items.IndexOf((listBoxItem.DataContext as SheetTabItem)) - (isBefore ? 1 : 0);

                    if (index < 0)
                    {
                        index = position.X < SheetSelector.ActualWidth / 2 ? 0 : -1;
                    }
                    else
                    {
                        index++;
                    }
                }
                else
                {
                    // A miss on every tab picks 0 in the left half of the strip and -1 in the
                    // right half; -1 is passed on unchanged for the event's handler to interpret.
                    index = position.X < SheetSelector.ActualWidth / 2 ? 0 : -1;
                }

                // The reorder or copy is left to whoever handles the global event; Ctrl at drop
                // time picks copy or move.
                GlobalControlEvents.OnRequestDragAndDropSheets(this, new RequestDragAndDropSheetsArgs() { position = index, sheets = sheetNames, dragDropEffects = IsCtrlDown ? DragDropEffects.Copy : DragDropEffects.Move });
                // Tells the blocked DoDragDrop call in MouseMove that the move is done, so it does
                // not delete the active sheet.
                _moveHandled = true;
            }

            else if (_externalDocId != null && !e.Data.GetDataPresent("Quarefen.Sheets.PivotField") )
            {
                // From another document: nothing is pasted while the feature is locked, and the
                // effect None lets the source react.
                if (EldaNix.Current.FeatureLocker.ShouldLock("Move or Copy Sheet"))
                {
                    e.Effects = DragDropEffects.None;
                }
                else
                {
                    var position = e.GetPosition(SheetSelector);
                    int index;
                    if (VisualTreeHelper.HitTest(SheetSelector, position)?.VisualHit?.FindParent<ListBoxItem>() is ListBoxItem listBoxItem)
                    {
                        bool isBefore = e.GetPosition(listBoxItem).X < listBoxItem.ActualWidth / 2;
                        index = SheetSelector.Items.IndexOf(listBoxItem.DataContext as SheetTabItem) - (isBefore ? 1 : 0);

                        if (index < 0)
                        {
                            index = position.X < SheetSelector.ActualWidth / 2 ? 0 : -1;
                        }
                        else
                        {
                            index++;
                        }
                    }
                    else
                    {
                        index = position.X < SheetSelector.ActualWidth / 2 ? 0 : -1;
                    }

                    var sheetNames = new List<string>() { e.Data.GetData("Quarefen.Sheets.SheetName") as string };

                    // This control's own payload has no SheetData, so the paste runs only for
                    // payloads that carry it.
                    var sheetProperties = e.Data.GetData("Quarefen.Sheets.SheetData") as string;

                    if (sheetProperties != null && sheetNames.Count > 0)
                    {
                        // Pastes at the index computed above, then lets the document view model
                        // decide whether to show its external-links banner.
                        ExcelLib.PasteNativeCopy(sheetNames[0], sheetProperties, index);
                        ViewModelsFactory.DocumentViewModelOrNull?.ShowRefreshExternalLinksBanderolIfNeeded();

                        // The returned effect tells the source whether the sheet was copied or
                        // moved; a Move result makes a source like MouseMove delete its own sheet.
                        if (IsCtrlDown)
                        {
                            e.Effects = DragDropEffects.Copy;
                        }
                        else
                        {
                            e.Effects = DragDropEffects.Move;
                        }
                    }
                }
            }
            dropIndicator.Visibility = System.Windows.Visibility.Collapsed;
            e.Handled = true;
        }

        void SheetSelector_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Keyboard.FocusedElement is TextBox focusedElement && focusedElement.Tag is EditableSheetName editableSheetName)
            {
                var originalSource = e.OriginalSource as DependencyObject;
                // A click inside the rename box being edited leaves it alone; a click elsewhere
                // commits it, and if the commit returns false the click is swallowed and no drag
                // start is recorded.
                bool clickedInsideCurrentTextBox = originalSource == focusedElement || originalSource?.FindParent<TextBox>() == focusedElement;
                if (!clickedInsideCurrentTextBox && !editableSheetName.CommitChanges())
                {
                    e.Handled = true;
                    return;
                }
            }

            // Recorded on every press that gets through, ready for MouseMove's drag threshold.
            _initialDragPoint = e.GetPosition(SheetSelector);
        }
	}

    /// <summary>
    /// Builds a new style for each tab container, based on DraggableListBoxItem for coloured tabs
    /// or DraggableListBoxItemNoColor when the tab colour is Transparent; both allow drops.
    /// </summary>
    internal class SheetTabItemStyleSelector : StyleSelector
    {
        public override Style SelectStyle(object item, DependencyObject container)
        {
            if (container is ListBoxItem listBoxItem)
            {
                Style retVal = null;
                // Assumes every item is a SheetTabItem.
                var sheetTabItem = (item as SheetTabItem);

                if (sheetTabItem.Color != Colors.Transparent)
                {
                    Style baseStyle = Application.Current.Resources["DraggableListBoxItem"] as Style;
                    retVal = new Style(typeof(ListBoxItem), baseStyle);
                    retVal.Setters.Add(new Setter { Property = ListBoxItem.BackgroundProperty, Value = new SolidColorBrush(sheetTabItem.Color) });
                    retVal.Setters.Add(new Setter { Property = ListBoxItem.AllowDropProperty, Value = true });

                    // Light tab colours (brightness above 129) get the dark text colour; darker
                    // ones get the light text colour, and ChangeProtectedIcon receives true as its
                    // first argument.
                    if (Brightness(sheetTabItem.Color) > 129)
                    {
                        retVal.Setters.Add(new Setter { Property = ListBoxItem.ForegroundProperty,
                            Value = new SolidColorBrush((Color)Application.Current.Resources["InvariantDefalDarkSheetTabTextColor"]) });
                        sheetTabItem.ChangeProtectedIcon(false, false);
                    }
                    else
                    {
                        retVal.Setters.Add(new Setter { Property = ListBoxItem.ForegroundProperty,
                            Value = new SolidColorBrush((Color)Application.Current.Resources["InvariantDefaltLightSheetTabTextColor"]) });
                        sheetTabItem.ChangeProtectedIcon(true, false);
                    }
                }
                else
                {
                    Style baseStyle = Application.Current.Resources["DraggableListBoxItemNoColor"] as Style;
                    retVal = new Style(typeof(ListBoxItem), baseStyle);
                    retVal.Setters.Add(new Setter { Property = ListBoxItem.AllowDropProperty, Value = true });
                }

                // Each tab's automation id is its sheet name.
                listBoxItem.SetValue(AutomationProperties.AutomationIdProperty, sheetTabItem.Name);
                return retVal;
            }
            else
            {
                return base.SelectStyle(item, container);
            }
        }

        /// <summary>
        /// Perceived brightness from 0 to 255, with weights summing to 1; e.g. pure red gives
        /// sqrt(255²·0.241) ≈ 125, so it gets light text, while yellow gives sqrt(255²·0.932) ≈ 246
        /// and gets dark text.
        /// </summary>
        static int Brightness(Color c)
        {
            return (int)Math.Sqrt
               (c.R * c.R * .241 +
                c.G * c.G * .691 +
                c.B * c.B * .068);
        }
    }
}
