/*
 * Data-validation drop-down for the formula box. While a non-formula value is edited, it lists the
 * cell's allowed values starting with the text typed so far. The keyboard can move through the
 * list and commit a value, and the popup is sized to the monitor under it. Items come from a list
 * captured when editing starts, or from a fresh read for the edited cell when that list is empty.
 * Applying a value replaces the editor text, pushes it into the formula-box view model, then runs
 * a commit command that may move the active cell.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using ExcelApp;
using ExcelLibInterop;
using Spreadsheet.Utils;
using Spreadsheet.ViewModels;
using Point = System.Windows.Point;

namespace Spreadsheet.Views
{
    public partial class FormulaBoxBase
    {
        /// <summary>
        /// Items read for the active cell when editing starts; cleared when editing ends.
        /// </summary>
        private List<ValidationInplaceListItem> _validationValuesBeforeEditing;

        /// <summary>
        /// These layouts match the Win32 POINT, MONITORINFO and RECT structures used by the two
        /// user32 calls below.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X;
            public int Y;

            public POINT(int x, int y)
            {
                X = x;
                Y = y;
            }
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct MONITORINFO
        {
            public int cbSize;
            public RECT rcMonitor;
            public RECT rcWork;
            public uint dwFlags;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }

        /// <summary>
        /// Win32 flag telling MonitorFromPoint to return the nearest monitor when the point lies on
        /// none.
        /// </summary>
        private const uint MONITOR_DEFAULTTONEAREST = 2;

        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern IntPtr MonitorFromPoint(POINT pt, uint flags);

        [System.Runtime.InteropServices.DllImport("user32.dll", CharSet = System.Runtime.InteropServices.CharSet.Auto)]
        private static extern bool GetMonitorInfo(IntPtr hMonitor, ref MONITORINFO lpmi);

        /// <summary>
        /// Created once, with the selection handler attached once at creation.
        /// </summary>
        private void EnsureValidationValuesPopup ()
        {
            if (this.validationValuesPopup == null)
            {
                this.validationValuesPopup = new ValidationValuesPopup()
                {
                    PlacementTarget = this,
                    Placement = PlacementMode.Bottom,
                    VerticalOffset = 0,
                    HorizontalAlignment = System.Windows.HorizontalAlignment.Left
                };

                validationValuesPopup.ValidationValueSelected += OnValidationValueSelected;
            }
        }

        /// <summary>
        /// Shows the matches for filterText or closes the list. It closes for an unfocused box,
        /// formula text, no edited cell, no items, no matches, or a subclass veto. Otherwise it
        /// fills, places and opens the popup.
        /// </summary>
        private void UpdateValidationValuesPopup (String filterText)
        {
            if (!this._focused ||
                this.IsEditingFormula ||
                this.IsFuncPrefix(this.ControlText()))
            {
                this.ShowValidationValuesPopup(false);
                return;
            }

            CellAddress editedCell = ViewModelsFactory.FormulaBoxViewModel.EditedCell;

            if (editedCell == null)
            {
                this.ShowValidationValuesPopup(false);
                return;
            }

            List<ValidationInplaceListItem> allItems = this._validationValuesBeforeEditing;

            // The list captured at editing start is preferred; a null or empty one is replaced by
            // a fresh read for the edited cell.
            if (allItems == null || allItems.Count == 0)
            {
                allItems = new ValidationInplaceListViewModel(editedCell).ValidationItems;
            }

            if (allItems.Count == 0)
            {
                this.ShowValidationValuesPopup(false);
                return;
            }

            List<ValidationInplaceListItem> filteredItems = this.FilterValidationValues(allItems, filterText);

            if (filteredItems.Count == 0)
            {
                this.ShowValidationValuesPopup(false);
                return;
            }

            if (!this.CanShowValidationValuesPopup())
            {
                this.ShowValidationValuesPopup(false);
                return;
            }

            this.EnsureValidationValuesPopup();
            this.validationValuesPopup.SetItems(filteredItems);
            this.UpdateValidationValuesPopupPlacement();
            this.ShowValidationValuesPopup(true);
        }

        /// <summary>
        /// Filters by the text before any selection.
        /// </summary>
        internal void RefreshValidationValuesPopup()
        {
            this.UpdateValidationValuesPopup(this.ValidationValuesFilterText());
        }

        /// <summary>
        /// An empty filter lists every item. Returns whether the popup ended up open, so Alt+Down
        /// is consumed only when a list appeared.
        /// </summary>
        private bool ShowAllValidationValuesPopup()
        {
            this.UpdateValidationValuesPopup(String.Empty);
            return this.validationValuesPopup?.IsOpen ?? false;
        }

        /// <summary>
        /// With Alt held, WPF reports Key.System and puts the real key in SystemKey, so both are
        /// checked.
        /// </summary>
        private bool IsAltDownKey(KeyEventArgs e)
        {
            return (e.Key == Key.Down || e.SystemKey == Key.Down) &&
                   (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt));
        }

        /// <summary>
        /// Anchored at the box with no offset; the minimum width is the box width, at least 1.
        /// </summary>
        protected virtual void UpdateValidationValuesPopupPlacement()
        {
            this.validationValuesPopup.HorizontalOffset = 0;
            this.validationValuesPopup.VerticalOffset = 0;
            this.SetValidationValuesPopupWidth(Math.Max(this.ActualWidth, 1));
        }

        protected void SetValidationValuesPopupWidth(double minWidth)
        {
            double maxWidth = this.GetValidationValuesPopupMaxWidth(minWidth);
            this.validationValuesPopup.PopupMaxWidth = maxWidth;
            // The minimum is capped at the maximum, so it never exceeds it.
            this.validationValuesPopup.PopupMinWidth = Math.Min(minWidth, maxWidth);
        }

        /// <summary>
        /// Maximum width is the distance from the popup's left edge to its monitor's right edge,
        /// converted from device pixels and at least 1. Example: right edge 1920, popup at x 1500,
        /// scale 1.25 gives 420 / 1.25 = 336. Without monitor info the fallback width is returned.
        /// </summary>
        private double GetValidationValuesPopupMaxWidth(double fallbackWidth)
        {
            Point popupScreenPoint = this.PointToScreen(new Point(
                this.validationValuesPopup.HorizontalOffset,
                this.validationValuesPopup.VerticalOffset));
            IntPtr monitor = MonitorFromPoint(
                new POINT((int)popupScreenPoint.X, (int)popupScreenPoint.Y),
                MONITOR_DEFAULTTONEAREST);
            MONITORINFO monitorInfo = new MONITORINFO()
            {
                cbSize = System.Runtime.InteropServices.Marshal.SizeOf<MONITORINFO>()
            };

            if (monitor == IntPtr.Zero || !GetMonitorInfo(monitor, ref monitorInfo))
            {
                return fallbackWidth;
            }

            // Horizontal device scale; 1 when the box has no presentation source.
            double dpiScale = PresentationSource.FromVisual(this)
                ?.CompositionTarget
                ?.TransformToDevice.M11 ?? 1;

            return Math.Max(1, (monitorInfo.rcMonitor.Right - popupScreenPoint.X) / dpiScale);
        }

        /// <summary>
        /// When the window moves, an open list is closed rather than repositioned.
        /// </summary>
        private void UpdateValidationValuesPopupLocation()
        {
            if (!(this.validationValuesPopup?.IsOpen ?? false))
            {
                return;
            }

            this.ShowValidationValuesPopup(false);
        }

        /// <summary>
        /// Subclass hook; the base allows the list.
        /// </summary>
        protected virtual bool CanShowValidationValuesPopup()
        {
            return true;
        }

        /// <summary>
        /// Case-insensitive prefix match in the current culture; an empty filter copies the whole
        /// list.
        /// </summary>
        private List<ValidationInplaceListItem> FilterValidationValues(
            IReadOnlyList<ValidationInplaceListItem> allItems,
            String filterText)
        {
            if (String.IsNullOrEmpty(filterText))
            {
                return allItems.ToList();
            }

            return allItems
                .Where(item => item.DisplayValue.StartsWith(filterText, true, CultureInfo.CurrentCulture))
                .ToList();
        }

        /// <summary>
        /// With a selection such as an autocomplete suffix, only the text before it filters: typed
        /// "Ap" with "ple" selected filters by "Ap".
        /// </summary>
        private String ValidationValuesFilterText()
        {
            String text = this.ControlText();

            if (this.SelectionLength > 0 && this.SelectionStart <= text.Length)
            {
                return text.Substring(0, this.SelectionStart);
            }

            return text;
        }

        private void ShowValidationValuesPopup(bool show)
        {
            if (this.validationValuesPopup != null)
            {
                // An unfocused box keeps the popup closed.
                this.validationValuesPopup.IsOpen = show && this._focused;
            }
        }

        /// <summary>
        /// Handles keys only while the list is open. Up and Down move, Tab and Enter commit and
        /// move the active cell (backwards with Shift), and Escape closes. Returns true when the
        /// key was consumed.
        /// </summary>
        private bool HandleValidationValuesPopupKey(KeyEventArgs e)
        {
            if (!(this.validationValuesPopup?.IsOpen ?? false))
            {
                return false;
            }

            switch (e.Key)
            {
                case Key.Up:
                    this.validationValuesPopup.MoveCurrentToPrevious();
                    e.Handled = true;
                    return true;
                case Key.Down:
                    this.validationValuesPopup.MoveCurrentToNext();
                    e.Handled = true;
                    return true;
                case Key.Tab:
                    this.ApplyValidationValue(this.validationValuesPopup.SelectedItem,
                        ExcelCommands.ApplyChangesAndMoveActiveCell,
                        this.IsShiftDown()
                            ? SelectionMoveDirection.NavigateBackward
                            : SelectionMoveDirection.NavigateForward);
                    e.Handled = true;
                    return true;
                case Key.Enter:
                    this.ApplyValidationValue(this.validationValuesPopup.SelectedItem,
                        ExcelCommands.ApplyChangesAndMoveActiveCellOnEnter,
                        this.IsShiftDown()
                            ? SelectionMoveDirection.NavigateBackwardInEnterDirection
                            : SelectionMoveDirection.NavigateForwardInEnterDirection);
                    e.Handled = true;
                    return true;
                case Key.Escape:
                    this.ShowValidationValuesPopup(false);
                    e.Handled = true;
                    return true;
                default:
                    return false;
            }
        }

        private void OnValidationValueSelected(object sender, ValidationValueSelectedEventArgs e)
        {
            // A mouse choice commits without moving the active cell.
            this.ApplyValidationValue(e.Item, null, null);
        }

        /// <summary>
        /// Writes the chosen value into the box and commits it. The engine's stored value for the
        /// item index is preferred; with no edited cell or a null result the display text is used.
        /// Text, modified flag and view model are set before the popup closes and the command runs,
        /// so the command sees the value.
        /// </summary>
        private void ApplyValidationValue(
            ValidationInplaceListItem item,
            RoutedCommand moveCommand,
            SelectionMoveDirection? moveDirection)
        {
            if (item == null)
            {
                return;
            }

            CellAddress editedCell = ViewModelsFactory.FormulaBoxViewModel.EditedCell;
            String value = editedCell == null
                ? item.DisplayValue
                : ExcelLib.GetDataValidationDataValue(editedCell, item.DataValueIndex);

            if (value == null)
            {
                value = item.DisplayValue;
            }

            this.ReplaceValidationEditorText(value);
            this.IsModified = true;
            this.SyncValidationValueForCommit(value);
            this.ShowValidationValuesPopup(false);
            this.CommitValidationValue(moveCommand, moveDirection);
        }

        private bool IsShiftDown()
        {
            return Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
        }

        /// <summary>
        /// Replaces the whole text and puts the caret at its end in one change block.
        /// </summary>
        private void ReplaceValidationEditorText(String value)
        {
            this.BeginChange();

            try
            {
                this.SetControlText(value, false);
                this.Select(value.Length, 0);
                this.DoEndChange();
            }
            catch (Exception e)
            {
                ChangeBlockLog.Exception(e, "ReplaceValidationEditorText");
                throw;
            }
        }

        /// <summary>
        /// Pushes the plain and formatted text straight into the view model, marked modified.
        /// </summary>
        private void SyncValidationValueForCommit(String value)
        {
            ViewModels.FormulaBoxViewModel viewModel = ViewModels.ViewModelsFactory.FormulaBoxViewModel;
            viewModel.SetFormulaText(value, true);
            viewModel.TextWithFormat = this.BuildRichTextFromControl();
            viewModel.IsModified = true;
        }

        private void CommitValidationValue(
            RoutedCommand moveCommand,
            SelectionMoveDirection? moveDirection)
        {
            // A move command is used only when both it and its direction are given; otherwise the
            // value is applied in place when ApplyTextChanges can execute.
            if (moveCommand != null && moveDirection != null)
            {
                if (moveCommand.CanExecute(moveDirection, this))
                {
                    moveCommand.Execute(moveDirection, this);
                }
            }
            else if (ExcelCommands.ApplyTextChanges.CanExecute(null, this))
            {
                ExcelCommands.ApplyTextChanges.Execute(null, this);
            }
        }
    }
}
