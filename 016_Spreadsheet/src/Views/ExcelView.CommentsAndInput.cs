/*
 * Handles the sheet view's hover popups, keyboard input and in-place overlays. Pointer moves feed
 * DisplayHyperlink and the point-based DisplayCommentForCell. Each of these may arm a dispatcher
 * timer, and only when that timer ticks is a hyperlink tooltip built, or a comment popup opened or
 * hidden, for the stored shape, cell or address. The comment path shares _commentTimer,
 * _commentPopup and _addresOfCellWithComment, and calling commentTimer_Tick with null arguments is
 * used throughout to cancel a pending display without showing or hiding anything. Escape, loss of
 * keyboard focus and application deactivation close the comment popup, while the key, text-input,
 * command and context-menu handlers route input to cell editing, drag, autofit, pivot and menu
 * actions, and selection changes refresh the validation overlays.
 */
namespace Spreadsheet.Views
{
    using ExcelLibInterop;
    using MiraLor;
    using Spreadsheet.ViewModels;
    using SpreadsheetApp;
    using SpreadsheetApp.Views;
    using Spreadsheet.ViewModels.ThreadedComments;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Threading;
    using OfficeSuite.Wpf.Controls.Comments;
    using Point = System.Windows.Point;

    public partial class ExcelView
    {
        /// <summary>
        /// Shows a hyperlink tooltip for the shape or cell under pt after a delay: for_cell false
        /// looks up a shape id at pt, true looks up the cell. A new lookup runs only when the
        /// target differs from the last one or no tooltip popup exists, so further moves inside the
        /// same target leave tooltip null and change nothing.
        /// </summary>
        public void DisplayHyperlink(bool visible, Point pt, bool for_cell)
        {
            // Hiding, or having no native view, closes any open tooltip and cancels one that is
            // still waiting on the timer.
            if (!visible || excelView == null)
            {
                HideHyperlinkTooltip();
                _hyperlinkTimer?.Stop();

                return;
            }

            string tooltip = null;
            if (!for_cell)
            {
                // Clearing the stored cell makes the next cell hover count as a new target even if
                // it is the same cell as before.
                _cellUnderCursor = null;
                int newShapeId = excelView.ShapeIdFromPoint(pt.X, pt.Y);

                if (newShapeId != _shapeIdUnderCursor || _hyperlinkToolTip == null)
                {
                    _shapeIdUnderCursor = newShapeId;
                    // A negative id means no shape is at pt, so the tooltip is closed and nothing
                    // is left pending.
                    if (_shapeIdUnderCursor >= 0)
                    {
                        ExcelLibInterop.HyperlinkProperties hyperlinkProperties;
                        if (ExcelLibInterop.ExcelLib.GetShapeHyperlink(_shapeIdUnderCursor, out hyperlinkProperties))
                        {
                            // A shape without a hyperlink leaves tooltip null, so no timer is
                            // started for it.
                            tooltip = hyperlinkProperties.DisplayString;
                        }
                    }
                    else
                    {
                        HideHyperlinkTooltip();
                        _hyperlinkTimer?.Stop();

                        return;
                    }
                }
            }
            else
            {
                // Resetting the shape id to -1 makes a later shape hover count as a new target.
                _shapeIdUnderCursor = -1;
                var cellUnderCursor = excelView.CellFromPoint(pt.X, pt.Y);
                // Checks against the stored cell, so a new lookup happens only on the first hover,
                // after the popup is gone, or when the pointer moves to another cell.
                if (_cellUnderCursor == null || _hyperlinkToolTip == null || !(cellUnderCursor).IsEqual(_cellUnderCursor))
                {
                    _cellUnderCursor = cellUnderCursor;
                    ExcelLibInterop.HyperlinkProperties hyperlinkProperties;
                    ExcelLibInterop.ExcelLib.GetHyperlink(_cellUnderCursor, out hyperlinkProperties);
                    // RelTarget is shown when set and Location otherwise, inserted into the
                    // localized tooltip format.
                    tooltip = string.Format(OfficeSuite.Localization.Resources.OfficeStrings.HLink_Tooltip,
                                            string.IsNullOrEmpty(hyperlinkProperties.RelTarget)
                                                ? hyperlinkProperties.Location
                                                : hyperlinkProperties.RelTarget);
                }
            }

            if (!string.IsNullOrEmpty(tooltip))
            {
                // Reusing and restarting the timer makes each new target restart the 500 ms wait
                // instead of queuing extra ticks; the Tick handler is attached only when the timer
                // is created, so it is subscribed once.
                if (_hyperlinkTimer != null)
                {
                    _hyperlinkTimer.Stop();
                }
                else
                {
                    _hyperlinkTimer = new TooltipDispatcherTimer();
                    _hyperlinkTimer.Interval = new TimeSpan(0, 0, 0, 0, 500);
                    _hyperlinkTimer.Tick += hyperlinkTimer_Tick;
                }

                // Cell tooltips are anchored at the bottom-left corner of the cell's rectangle so
                // they sit under the cell, while shape tooltips use the pointer position itself.
                if (for_cell)
                {
                    var pos = excelView.CellBoundingBox(_cellUnderCursor);
                    _hyperlinkTimer.HyperlinkPoint = new Point(pos.Left, pos.Bottom);
                }
                else
                {
                    _hyperlinkTimer.HyperlinkPoint = pt;
                }

                _hyperlinkTimer.TooltipText = tooltip;

                _hyperlinkTimer.Start();
            }
        }

        /// <summary>
        /// Builds and opens the tooltip once the delay has passed. The timer is stopped first so it
        /// fires once per arming, and any earlier popup is closed before _hyperlinkToolTip is
        /// replaced.
        /// </summary>
        private void hyperlinkTimer_Tick(object sender, EventArgs e)
        {
            _hyperlinkTimer.Stop();

            if (excelView == null)
            {
                return;
            }

            HideHyperlinkTooltip();

            _hyperlinkToolTip = new Popup();
            // Copying the main window's FlowDirection makes the tooltip follow right-to-left
            // layouts.
            _hyperlinkToolTip.FlowDirection = Application.Current.MainWindow.FlowDirection;
            var border = new System.Windows.Controls.Border
            {
                Background = Application.Current.Resources["InputControlBackgroundBrush"] as System.Windows.Media.SolidColorBrush,
                BorderBrush = Application.Current.Resources["InputControlBorderBrush"] as System.Windows.Media.SolidColorBrush,
                BorderThickness = new Thickness(1),
                Padding = new Thickness(3),
                Child = new TextBlock
                {
                    Text = _hyperlinkTimer.TooltipText,
                    FontSize = 12,
                    Foreground = Application.Current.Resources["PrimaryForegroundBrush"] as System.Windows.Media.SolidColorBrush,
                    FontFamily = Application.Current.Resources["ApplicationUIFont"] as System.Windows.Media.FontFamily
                }
            };
            _hyperlinkToolTip.Child = border;
            _hyperlinkToolTip.PlacementTarget = this;
            _hyperlinkToolTip.Placement = PlacementMode.Bottom;
            // A 1x1 rectangle at the stored point with Bottom placement puts the popup's top edge
            // just below that point, measured relative to this view.
            _hyperlinkToolTip.PlacementRectangle = new Rect(_hyperlinkTimer.HyperlinkPoint.X, _hyperlinkTimer.HyperlinkPoint.Y, 1, 1);
            _hyperlinkToolTip.IsOpen = true;
        }

        /// <summary>
        /// Creates a floating threaded-comment editor for cell and returns it without opening it;
        /// the caller sets IsOpen. It returns null when no floating comment could be made, the
        /// native view is gone, or there is no active floating model. With edit or editLastComment
        /// it is placed at the cell and an edit or reply is started; with both false only the event
        /// handlers are wired.
        /// </summary>
        public ThreadedCommentEditor DoThreadedEditComment(CellAddress cell, List<ThreadedCommentUI> comments,
            bool editLastComment, bool edit)
        {
            SheetsRootThreadedCommentsViewModel tvm = ViewModelsFactory.DocumentViewModel.ThreadedCommentsViewModel;
            // Always remove any old floating comments reference first
            tvm.RemoveFloatingControl();

            var floatingComment = tvm.CreateFloatingComment(cell);
            if (floatingComment == null || excelView == null)
            {
                return null;
            }

            ThreadedCommentEditor te = new ThreadedCommentEditor();
            te.DataContext = tvm;

            if (tvm.ActiveFloatingModel == null)
            {
                return null;
            }

            // A FirstId below zero is treated as a cell that has no thread yet.
            int commentId = tvm.ActiveFloatingModel.FirstId;

            if (edit || editLastComment)
            {
                SetCommentEditor(te);
                var r = excelView.CellBoundingBox(cell);
                RepositionComment(te, this, r);

                // Edit actions start only when nothing is already being edited, so an edit in
                // progress is not replaced.
                if (tvm.IsEditing() == false)
                {
                    if (commentId < 0)
                    {
                        // Cells without a thread get a temporary thread to type into.
                        tvm.ActiveFloatingModel.AddTemporaryThreadCommand.Execute(null);
                    }
                    else
                    {
                        tvm.ActiveFloatingModel.SelectCommentThread(commentId);
                        if (editLastComment)
                        {
                            tvm.ActiveFloatingModel.EditComment(commentId);
                        }
                        else
                        {
                            // The new reply is queued on the dispatcher so it runs after the
                            // current work; the null-conditionals cover a model that has gone away
                            // by then.
                            Dispatcher.BeginInvoke(DispatcherPriority.Normal,
                                new Action(() => tvm?.ActiveFloatingModel?.NewReply()));
                        }
                    }
                }
            }

            // StaysOpen true keeps the popup from closing itself on an outside click; closing is
            // left to the Escape, focus and deactivation handlers wired below.
            te.StaysOpen = true;
            te.MouseEnter += ThreadedEditor_MouseEnter;
            // This subscribes to the application-wide Deactivated event, removing any earlier
            // subscription first so only one handler is kept.
            Application.Current.Deactivated -= App_Deactivated;
            Application.Current.Deactivated += App_Deactivated;
            te.PreviewMouseDown += CommentPopupPreviewMouseDown;
            te.IsKeyboardFocusWithinChanged += CommentPopupIsKeyboardFocusWithinChanged;
            te.KeyDown += CommentPopupKeyDown;
            return te;
        }

        /// <summary>
        /// The null arguments make commentTimer_Tick only cancel a pending hover action, after
        /// which the popup is closed.
        /// </summary>
        private void App_Deactivated(object sender, EventArgs e)
        {
            // This it to take into account that the top threaded comment may actually be a regular comment that may need to update any data
            // in the database and we need to orderly interrupt all editing at that point
            commentTimer_Tick(null, null);
            HideCommentPopup(true, true);
        }

        /// <summary>
        /// Cancelling here stops a queued show or hide for another cell from replacing the popup
        /// while the pointer is over it.
        /// </summary>
        private void ThreadedEditor_MouseEnter(object sender, MouseEventArgs e)
        {
            // This it to take into account that the top threaded comment may actually be a regular comment that may need to update any data
            // in the database and we need to orderly interrupt all editing at that point
            commentTimer_Tick(null, null);
        }

        /// <summary>
        /// Closes any open popup and opens one for addr. Threaded comments are tried first, then a
        /// plain note. The address is stored so the point-based overload can tell when the pointer
        /// is still over the same cell.
        /// </summary>
        private void DisplayCommentForCell(ExcelLibInterop.CellAddress addr)
        {
            if (_commentPopup != null)
            {
                HideCommentPopup(true, true);
            }

            if (ViewModelsFactory.DocumentViewModel?.ThreadedCommentsViewModel == null)
            {
                return;
            }

            _addresOfCellWithComment = addr;
            List<ExcelLibInterop.ThreadedCommentUI> comments = ExcelLibInterop.ExcelLib.GetThreadedComment(addr, false);
            if (comments != null)
            {
                _commentPopup = DoThreadedEditComment(addr, comments, false, false);
            }
            else
            {
                string author, text;
                if (ExcelLibInterop.ExcelLib.GetComment(addr, out author, out text))
                {
                    // When the current popup is not a CommentPopup, including null, the note is
                    // turned into a thread with NoteToComment and shown in the threaded editor;
                    // otherwise the existing CommentPopup gets the note as new content.
                    var oldCommentPop = _commentPopup as CommentPopup;
                    if (oldCommentPop == null)
                    {
                        // Hm, seems we're using mixed comment models, but adapt the regular ones into the fly into threaded comments
                        comments = ViewModelsFactory.DocumentViewModel.ThreadedCommentsViewModel.NoteToComment(addr, text, author);
                        _commentPopup = DoThreadedEditComment(addr, comments, false, false);
                    }
                    else
                    {
                        var commentEditViewModel = new CommentEditViewModel(text, author, ViewModelsFactory.SelectionViewModel.ActiveRange.ActiveCell);
                        oldCommentPop.RTB.Document = commentEditViewModel.CommentContent;
                    }
                }
            }

            if (_commentPopup != null)
            {
                // Only a closed popup is re-anchored to the cell; an open one keeps its place.
                if (!_commentPopup.IsOpen && excelView != null)
                {
                    var r = excelView.CellBoundingBox(addr);
                    RepositionComment(_commentPopup, this, r);
                }

                if (_commentPopup != null)
                {
                    var tvm = ViewModelsFactory.DocumentViewModel.ThreadedCommentsViewModel;
                    // AutoFocus is cleared on any comment being edited before the popup opens.
                    if (tvm.GetEditedFloatingComment()?.CurrentlyEditedComment != null)
                    {
                        tvm.GetEditedFloatingComment().CurrentlyEditedComment.AutoFocus = false;
                    }

                    _commentPopup.IsOpen = true;
                }
            }
        }

        /// <summary>
        /// Escape closes the popup; events already marked handled by an inner control are left
        /// alone.
        /// </summary>
        private void CommentPopupKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Handled)
            {
                return;
            }

            if (e.Key == Key.Escape)
            {
                HideCommentPopup(true, true);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Closes the popup once keyboard focus is in neither the popup nor this view. Focus moving
        /// to a ContextMenu is exempt, so opening a context menu from the popup keeps it open.
        /// </summary>
        private void CommentPopupIsKeyboardFocusWithinChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_commentPopup != null && _commentPopup.IsOpen
                && !_commentPopup.IsKeyboardFocusWithin && !IsKeyboardFocusWithin)
            {
                if (!(Keyboard.FocusedElement is ContextMenu))
                {
                    HideCommentPopup(true, true);
                }
            }
        }

        /// <summary>
        /// Serves both as the timer's tick and as the cancel routine. Every direct call in this
        /// file passes null for both arguments, which only stops the timer and marks it handled. A
        /// real, unhandled tick hides the popup when Cell is null and otherwise shows the comment
        /// for Cell.
        /// </summary>
        private void commentTimer_Tick(object sender, EventArgs e)
        {
            if (_commentTimer != null)
            {
                _commentTimer.Stop();

                if (!_commentTimer.Handled && (sender != null || e != null))
                {
                    if (_commentTimer.Cell == null)
                    {
                        HideCommentPopup(false, true);
                    }
                    else
                    {
                        DisplayCommentForCell(_commentTimer.Cell);
                    }
                }

                // The flag is set whether or not anything was shown, and the check above reads it
                // on later calls.
                _commentTimer.Handled = true;
            }
        }

        /// <summary>
        /// When focus leaves the view, popups are hidden unless the new focus lies inside a
        /// ThreadedCommentsControl, so typing in a comment thread keeps it open.
        /// </summary>
        protected override void OnIsKeyboardFocusWithinChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnIsKeyboardFocusWithinChanged(e);
            if (!IsKeyboardFocusWithin)
            {
                if ((Keyboard.FocusedElement as FrameworkElement)?.FindParent<ThreadedCommentsControl>(false) == null)
                {
                    HidePopups(true);
                }
            }
        }

        /// <summary>
        /// Arms the comment timer for addr; a null addr means the popup is hidden when the timer
        /// ticks.
        /// </summary>
        private void startCommentTimer(ExcelLibInterop.CellAddress addr)
        {
            // With nothing open and nothing to show, any pending action is just cancelled.
            if (addr == null && _commentPopup == null)
            {
                commentTimer_Tick(null, null);
                return;
            }

            // If the timer is already pending for this address, the countdown is kept, so moving
            // within one cell does not keep postponing it.
            if (_commentTimer?.IsActiveFor(addr) ?? false)
            {
                return;
            }

            // While the user is focused inside the open popup's floating model, hover changes are
            // ignored and any pending action is cancelled.
            if (_commentPopup != null && (_commentPopup.DataContext as SheetsRootThreadedCommentsViewModel).ActiveFloatingModel.IsFocused)
            {
                commentTimer_Tick(null, null);
                return;
            }

            // The first arming waits 100 ms and later re-armings 500 ms. For example, the very
            // first hover shows a comment after 0.1 s, while moving to another cell afterwards
            // waits 0.5 s.
            int interval;
            if (_commentTimer != null)
            {
                interval = 500;
                _commentTimer.Stop();
            }
            else
            {
                interval = 100;
                _commentTimer = new CommentDispatcherTimer();
            }

            _commentTimer.Cell = addr;
            _commentTimer.Interval = new TimeSpan(0, 0, 0, 0, interval);
            // The handler is removed before being added on every re-arm of the same timer, so
            // only one subscription is kept.
            _commentTimer.Tick -= commentTimer_Tick;
            _commentTimer.Tick += commentTimer_Tick;
            _commentTimer.Start();
        }

        /// <summary>
        /// Point-based entry from pointer tracking. When visible is false, a non-negative pt.X
        /// schedules a delayed hide through startCommentTimer(null), and a negative pt.X cancels
        /// pending work and hides at once.
        /// </summary>
        private void DisplayCommentForCell(bool visible, Point pt)
        {
            if (!visible)
            {
                if (pt.X >= 0)
                {
                    startCommentTimer(null);
                }
                else
                {
                    commentTimer_Tick(null, null);
                    HideCommentPopup(false, true);
                }

                return;
            }

            // Comment popups are not changed while a context menu is shown.
            if (ContextPopupService.IsContextMenuVisible)
            {
                return;
            }

            if (excelView == null)
            {
                return;
            }

            var addr = excelView.CellFromPoint(pt.X, pt.Y);

            // sameCell is true only when the stored address matches both the column and the row of
            // the cell under pt; for example a stored C5 against a pointer on C6 arms the timer
            // for C6.
            var sameCell = _addresOfCellWithComment != null;
            sameCell = sameCell && _addresOfCellWithComment.Col == addr.Col;
            sameCell = sameCell && _addresOfCellWithComment.Row == addr.Row;
            if (_commentPopup == null || !sameCell)
            {
                startCommentTimer(addr);
            }
            else
            {
                // The pointer is still over the cell whose popup is open, so a pending hide is
                // cancelled and the popup stays.
                commentTimer_Tick(null, null);
            }
        }



        /// <summary>
        /// Gives two candidate positions in order: to the right of the target rectangle shifted by
        /// offset.X, or to the left with the popup's right edge offset.X before the target's left
        /// edge. WPF uses the first that fits on screen. For a target 64 wide, a popup 200 wide and
        /// offset.X 0, x is 64 or -200.
        /// </summary>
        private CustomPopupPlacement[] CommentPopupPlacementCallback(Size popupSize, Size targetSize, Point offset)
        {
            return new[]
            {
                new CustomPopupPlacement(new Point(targetSize.Width + offset.X, 0), PopupPrimaryAxis.Horizontal),
                new CustomPopupPlacement(new Point(-popupSize.Width - offset.X, 0), PopupPrimaryAxis.Horizontal)
            };
        }

        /// <summary>
        /// Only sets the placement properties around rectangle r; opening the popup is left to the
        /// caller.
        /// </summary>
        internal void RepositionComment(Popup popup, UIElement target, Rect r)
        {
            popup.Placement = PlacementMode.Custom;
            popup.PlacementTarget = target;
            popup.PlacementRectangle = r;
            popup.CustomPopupPlacementCallback = CommentPopupPlacementCallback;
        }

        /// <summary>
        /// Re-anchors an open popup to the cell of the active floating model after the view has
        /// changed; an empty rectangle for that cell hides the popup instead.
        /// </summary>
        internal void UpdateCommentPosition()
        {
            if (_commentPopup != null && _commentPopup.IsOpen && excelView != null)
            {
                var mm = (_commentPopup.DataContext as SheetsRootThreadedCommentsViewModel);
                var r = excelView.CellBoundingBox(mm.ActiveFloatingModel.CellAddress);
                if (r.IsEmpty)
                {
                    HideCommentPopup(true, true);
                    return;
                }

                RepositionComment(_commentPopup, this, r);
                // Closing and reopening makes the popup place itself again against the new
                // rectangle.
                _commentPopup.IsOpen = false;
                _commentPopup.IsOpen = true;
            }
        }

        /// <summary>
        /// Re-anchors a closed popup to the cell under pt so that its next opening appears there;
        /// an open popup is left where it is.
        /// </summary>
        private void RepositionComment(Point pt)
        {
            if (_commentPopup != null && !_commentPopup.IsOpen && excelView != null)
            {
                var addr = excelView.CellFromPoint(pt.X, pt.Y);
                var r = excelView.CellBoundingBox(addr);
                RepositionComment(_commentPopup, this, r);
            }
        }


        public ObservableCollection<string> SheetNames
        {
            get
            {
                return _sheetNames;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The handler is copied to a local so it cannot turn null between the check and the call.
        /// </summary>
        protected void OnPropertyChanged(string name)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(name));
            }
        }

        public bool CanScroll
        {
            get
            {
                // Scrolling is always reported as available.
                return true;
            }
        }

        internal void TakeInputFocus()
        {
            // Focusable is set so that Keyboard.Focus below can succeed; nothing more happens if
            // this view already has focus.
            this.Focusable = true;

            if (Keyboard.FocusedElement != this)
            {
                // The shape editor over the sheet takes the keys while it has a drawing object selected (its text cursor
                // while the object's text is edited); otherwise the typing and the sheet's keys go to the cells.
                if ((this.SheetsShapeEditor?.IsVisible ?? false) && this.SheetsShapeEditor.EditorViewModel?.HasSelectedShape == true)
                {
                    this.SheetsShapeEditor.TakeFocus();
                }
                else
                {
                    Keyboard.Focus(this);
                }
            }
        }

        /// <summary>
        /// The base runs first; Escape leaves the current modes, and Shift re-evaluates a cells
        /// drag.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            switch (e.Key)
            {
                case Key.Escape:
                    HandleKeyEscape(e);
                    break;
                case Key.LeftShift:
                case Key.RightShift:
                    HandleKeyShift(e);
                    break;
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);

            switch (e.Key)
            {
                // Shift release re-evaluates the drag too, so the drag type follows the Shift
                // state both ways without the mouse moving.
                case Key.LeftShift:
                case Key.RightShift:
                    HandleKeyShift(e);
                    break;
            }
        }


        /// <summary>
        /// Escape leaves several transient modes at once: it clears the clipboard object, ends
        /// fill-tap mode and cancels the format painter, then marks the key handled.
        /// </summary>
        private void HandleKeyEscape(KeyEventArgs e)
        {
            ViewModelsFactory.SelectionViewModel?.DoClearClipboardObject();
            ViewModelsFactory.SelectionViewModel.IsInFillTapMode = false;
            Spreadsheet.EventSources.GlobalControlEvents.OnCancelModeRequested(this,
            new Spreadsheet.EventSources.ModeEventArgs() { mode = Spreadsheet.EventSources.CurrentMode.FormatPainter });

            e.Handled = true;
        }

        private void HandleKeyShift(KeyEventArgs e)
        {
            // Only during a cells drag: the drag type is recomputed from the cell under the
            // pointer, and the drag is redrawn at the current position.
            if (_inCellsDragAndDrop)
            {
                var pt = System.Windows.Input.Mouse.GetPosition(this);
                ExcelLibInterop.CellAddress cell = ValidCellFromPoint(pt);
                ViewModelsFactory.SelectionViewModel.DraggingType = CalcDraggingType(cell, pt);
                DragCells(pt);
            }
        }

        /// <summary>
        /// Reacts only to the Zoom property and only when the view's zoom differs, so a repeated
        /// notification with the same value does nothing. The zoom is set before SetViewSize and
        /// the redraw so layout uses the new scale; the events then go out, and DoMouseMove replays
        /// the pointer so the hover state matches the cells now under it.
        /// </summary>
        private void Zoom_Changed(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Zoom")
            {
                if (excelView != null && excelView.Zoom != ViewModelsFactory.ZoomViewModel.Zoom)
                {
                    excelView.Zoom = ViewModelsFactory.ZoomViewModel.Zoom;
                    excelView.SetViewSize(new Size(this.ActualWidth, this.ActualHeight));
                    UpdateDisplay(RenderReason.WindowSizeChanged);

                    Spreadsheet.EventSources.GlobalControlEvents.OnZoomChanged(this, EventArgs.Empty);
                    Spreadsheet.EventSources.GlobalControlEvents.OnSelectionChanged(this, new Spreadsheet.EventSources.SelectionChangedEventArgs(false, true));

                    DoMouseMove(System.Windows.Input.Mouse.GetPosition(this), System.Windows.Input.Mouse.LeftButton, System.Windows.Input.Mouse.RightButton, false);
                    // A closed comment popup is re-anchored to the cell now under the pointer.
                    RepositionComment(System.Windows.Input.Mouse.GetPosition(this));
                    NeedToUpdateOverlayObjectsPositions = true;
                    UpdateScrollBars(4, true);
                }
            }
        }


        ///<inheritdoc/>
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            // Any typed text, while a native view exists, starts editing the active cell with that
            // text and is marked handled before the base is called.
            if (excelView != null)
            {
                Spreadsheet.EventSources.GlobalControlEvents.OnRequestCellEditing(this,
                new Spreadsheet.EventSources.RequestCellEditingEventArgs(ViewModelsFactory.SelectionViewModel.ActiveRange.ActiveCell, false, e.Text, false, false));
                e.Handled = true;
            }

            base.OnPreviewTextInput(e);
        }

        /// <summary>
        /// Returns the pair of resource keys for the selection's context controls, picked by its
        /// hit-test kind; both are null without a native view.
        /// </summary>
        public Tuple<string, string> SelectionContextControls()
        {
            if (excelView == null)
            {
                return new Tuple<string, string>(null, null);
            }

            return ContextControlsFromHtk(excelView.selectionHitTestKind());
        }

        /// <summary>
        /// Only keyboard-opened context menus are prepared here; others are marked handled and go
        /// no further.
        /// </summary>
        private void FrameworkElement_ContextPopupOpening(object sender, ContextPopupEventArgs args)
        {
            if (excelView == null)
            {
                return;
            }

            if (args.OpenByKeyboard)
            {

                HitTestKind htk = excelView.selectionHitTestKind();
                var ctrls = ContextControlsFromHtk(htk);
                Point pos;
                // The menu anchors at the top-left of the selected drawing when the shape editor
                // is visible, and otherwise at the bottom-right of the active cell.
                if (ViewModelsFactory.SelectionViewModel.ShapeEditorVisible == Visibility.Visible)
                {
                    var bbox = ExcelLib.SelectedDrawingBoundingBox(false);
                    pos = bbox.TopLeft;
                }
                else
                {
                    pos = excelView.CellCooridantes(ViewModelsFactory.SelectionViewModel.ActiveRange.ActiveCell).BottomRight;
                }

                // Clamped into the view; for an 800x600 view, a position of (950, -20) becomes
                // (800, 0).
                pos.X = Math.Max(0, Math.Min(pos.X, this.ActualWidth));
                pos.Y = Math.Max(0, Math.Min(pos.Y, this.ActualHeight));

                args.PopupPosition = pos;

                if (ctrls.Item1 != null)
                {
                    // Item1 names the context menu resource and Item2 its additional part.
                    var cm = Application.Current.Resources[ctrls.Item1] as TwoPartContextMenu;
                    var acm = Application.Current.Resources[ctrls.Item2] as FrameworkElement;
                    var textEdit = ViewModelsFactory.SelectionViewModel?.ShapeEditorViewModel?.IsEditingText == true;
                    var shapeFE = ViewModelsFactory.SelectionViewModel?.ExcelShapeEditor;
                    // While text inside a shape is being edited, the menu is attached to the shape
                    // editor element instead of this view.
                    var cmfe = textEdit ? shapeFE : (FrameworkElement)this;

                    // The additional part is replaced only when it differs.
                    if (cm != null && cm.AdditionalPart != acm)
                    {
                        cm.AdditionalPart = acm;
                    }

                    ContextPopupService.SetContextMenu(cmfe, cm);
                    ViewModelsFactory.ContextMenuViewModel.EvaluateContextMenuProperties(ctrls.Item1);
                }
            }
            else
            {
                args.Handled = true;
            }
        }

        /// <summary>
        /// Edit command at the pointer. A row or column boundary under the pointer, found when
        /// canBeginResizeAtPoint does not return -1, autofits that column or row by resize_index
        /// instead of editing.
        /// </summary>
        private void EditCell_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (!Busy && excelView != null)
            {
                var pt = System.Windows.Input.Mouse.GetPosition(this);

                ExcelLibInterop.Point resize_at_pt = excelView.screenPtToLogical(pt.X, pt.Y);
                bool resize_at_row = false;
                int resize_index = 0, curr_height = 0, curr_width = 0, should_be_width = 0;
                if (excelView.canBeginResizeAtPoint(resize_at_pt, ref resize_at_row, ref resize_index, ref curr_height, ref curr_width, ref should_be_width) != -1)
                {
                    e.Handled = true;
                    if (!resize_at_row)
                    {
                        ExcelApp.ExcelCommands.AutoFitColumnWidth.Execute(resize_index, this);
                    }
                    else
                    {
                        ExcelApp.ExcelCommands.AutoFitRowHeight.Execute(resize_index, this);
                    }
                    return;
                }

                // The hit test is given the pointer's pixel coordinates truncated to integers.
                var htk = excelView.hitTest(new ExcelLibInterop.Point((int)pt.X, (int)pt.Y));
                switch (htk)
                {
                    // Drawing-like targets forward EditCell to the parent element, and the event
                    // is marked handled only if the command could run.
                    case HitTestKind.htkChart:
                    case HitTestKind.htkShapeText:
                    case HitTestKind.htkNoteShape:
                    case HitTestKind.htkCommentShape:
                    case HitTestKind.htkDrawing:
                        {
                            if (ExcelApp.ExcelCommands.EditCell.CanExecute(e.Parameter, this.Parent as IInputElement))
                            {
                                ExcelApp.ExcelCommands.EditCell.Execute(e.Parameter, this.Parent as IInputElement);
                                e.Handled = true;
                            }
                        }
                        break;
                    // Pivot gestures are marked handled even when protection forbids them, so the
                    // command does not route any further.
                    case HitTestKind.htkPivotToggle:
                        if (!Spreadsheet.EventSources.GlobalControlEvents.ProtectionForbidsPivotGesture())
                        {
                            ExcelLib.TogglePivotExpansion(ViewModelsFactory.DocumentViewModel);
                        }
                        e.Handled = true;
                        break;
                    case HitTestKind.htkPivotField:
                        if (!Spreadsheet.EventSources.GlobalControlEvents.ProtectionForbidsPivotGesture())
                        {
                            if (ExcelApp.ExcelCommands.SelectedPivotFieldSettings.CanExecute(null, this))
                            {
                                ExcelApp.ExcelCommands.SelectedPivotFieldSettings.Execute(null, this);
                            }
                        }
                        e.Handled = true;
                        break;
                    // Other hit kinds leave the event unhandled so it keeps routing.
                    default:
                        break;
                }
            }
        }

        private void comboFont_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // Enter moves focus to the main window; the key is not marked handled.
            if (e.Key == System.Windows.Input.Key.Enter)
            {
                Application.Current.MainWindow.Focus();
            }
        }


        /// <summary>
        /// Shows or removes the data-validation input message. It appears only when the message is
        /// enabled, has a title or body, and the view is visible; otherwise the overlay slot is set
        /// to null. It is anchored at the cell's bottom centre, 5 px lower, with its width capped
        /// at 300.
        /// </summary>
        private void UpdateValidationInputMessageOverlay(ExcelLibInterop.CellAddress active_cell, ExcelLibInterop.DataValidationUIOptions validation_data)
        {
            if (validation_data != null && validation_data.IsInputMessageVisible && (!string.IsNullOrEmpty(validation_data.InputMessageBody) || !string.IsNullOrEmpty(validation_data.InputMessageTitle)) && this.IsVisible)
            {
                ExcelRange cell = new ExcelRange(active_cell);
                GridTooltip inputMessage = new GridTooltip(this, cell, AnchorSide.BottomCenter, new Point(0, 5));
                inputMessage.Background = System.Windows.Application.Current.Resources["InputControlBackgroundBrush"] as System.Windows.Media.Brush;
                inputMessage.BorderBrush = System.Windows.Application.Current.Resources["InputControlBorderBrush"] as System.Windows.Media.Brush;
                inputMessage.Padding = new Thickness(0);
                RichTextBox messageContent = new RichTextBox();
                messageContent.MaxWidth = 300.0;
                messageContent.Margin = new Thickness(0.0);
                messageContent.BorderThickness = new Thickness(0.0);
                messageContent.Background = System.Windows.Media.Brushes.Transparent;
                messageContent.Document = BuildFlowDocument(validation_data.InputMessageTitle, validation_data.InputMessageBody);
                inputMessage.Content = messageContent;
                SetOverlayObjectWithId(InputMessageId, inputMessage);
                UpdateOverlayObjectPosition(InputMessageId);
            }
            else
            {
                SetOverlayObjectWithId(InputMessageId, null);
            }
        }

        private void UpdateValidationListDropDownOverlay(ExcelLibInterop.CellAddress active_cell, ExcelLibInterop.DataValidationUIOptions validation_data)
        {
            // Only list-type validation with a visible drop-down shows the overlay; otherwise the
            // slot is cleared.
            if (validation_data != null && validation_data.IsDropDownVisible && validation_data.ValidationType == DVType.List)
            {
                Spreadsheet.Controls.ValidationInplaceList selectionAssistDropDown = GetOverlayObjectWithId(ValidationListDropDown) as Spreadsheet.Controls.ValidationInplaceList;
                // The range is widened to the merged block holding the active cell.
                ExcelRange range = new ExcelRange(excelView.expandCellWithMerged(active_cell));
                // An existing drop-down is reused and moved with ChangeCell; a new one is added to
                // the overlay canvas and registered under its id.
                if (selectionAssistDropDown == null)
                {
                    selectionAssistDropDown = new Spreadsheet.Controls.ValidationInplaceList(range, AnchorSide.Default, new Point(0, 0));
                    Overlay.GraphicsCanvas.Children.Add(selectionAssistDropDown);
                    SetOverlayObjectWithId(ValidationListDropDown, selectionAssistDropDown);
                }
                else
                {
                    selectionAssistDropDown.ChangeCell(range);
                }
                UpdateOverlayObjectPosition(ValidationListDropDown);
            }
            else
            {
                SetOverlayObjectWithId(ValidationListDropDown, null);
            }
        }

        private void UpdateTableTotalListDropDownOverlay(ExcelLibInterop.CellAddress active_cell)
        {
            // Same create-or-reuse pattern for the table total row's drop-down, shown only while
            // the active cell is a table total cell, with the range being the single active cell.
            if (ExcelLibInterop.ExcelLib.IsActiveCellTableTotalCell())
            {
                Spreadsheet.Controls.TableTotalList tableTotalDropDown = GetOverlayObjectWithId(TableTotalsListDropDown) as Spreadsheet.Controls.TableTotalList;
                ExcelRange range = new ExcelRange(active_cell);
                if (tableTotalDropDown == null)
                {
                    tableTotalDropDown = new Spreadsheet.Controls.TableTotalList(range, AnchorSide.Default, new Point(0, 0));
                    Overlay.GraphicsCanvas.Children.Add(tableTotalDropDown);
                    SetOverlayObjectWithId(TableTotalsListDropDown, tableTotalDropDown);
                }
                else
                {
                    tableTotalDropDown.ChangeCell(range);
                }
                UpdateOverlayObjectPosition(TableTotalsListDropDown);
            }
            else
            {
                SetOverlayObjectWithId(TableTotalsListDropDown, null);
            }
        }

        /// <summary>
        /// Refreshes both validation overlays for the active cell; without an active range or cell
        /// nothing changes.
        /// </summary>
        private void UpdateValidationOverlaysOnSelectionChanged()
        {
            var excelRange = ExcelLibInterop.ExcelLib.ActiveRange;
            var active_cell = excelRange?.ActiveCell;
            if (active_cell != null)
            {
                var validation_data = ExcelLibInterop.ExcelLib.GetDataValidation(active_cell, onSelectionChanged: true);
                // The column is shifted right by HorizontalMerge, or 0 without validation data,
                // before both overlays use it; for example column 3 with a merge of 2 becomes
                // column 5.
                active_cell.Col += (validation_data?.HorizontalMerge) ?? 0;

                UpdateValidationInputMessageOverlay(active_cell, validation_data);
                UpdateValidationListDropDownOverlay(active_cell, validation_data);
            }
        }
    }
}
