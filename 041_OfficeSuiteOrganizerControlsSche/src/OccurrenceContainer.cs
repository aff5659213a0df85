/*
 * Shows one schedule occurrence, or one segment of it, by hosting an OccurrenceContainerPanel as
 * its single visual child and feeding display-related values to that panel through one-way
 * bindings. Mouse presses on the body or on a resize thumb capture the mouse and leave a pending
 * edit state. Once the pointer has moved far enough, that state becomes a bubbling begin-dragging
 * or begin-resizing event. A second single click on an already selected, editable occurrence
 * starts inline rename after a short delay; Enter, Escape or lost keyboard focus end it with an
 * end-inline-edit event. Recycle clears the per-occurrence values so the same instance can show
 * another occurrence.
 */
using OfficeSuite.Organizer.Common;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
    public class OccurrenceContainer : Control
    {
        #region DesireSizeForUnboundedHeight
        /// <summary>
        /// Read-only registration: only code holding this key, here the private setter, can write
        /// the value. MeasureOverride stores in it the panel's desired size from the last measure
        /// pass whose height was infinite; until then it is an empty Size.
        /// </summary>
        private static readonly DependencyPropertyKey DesireSizeForUnboundedHeightPropertyKey = DependencyProperty.RegisterReadOnly(
            nameof(DesireSizeForUnboundedHeight),
            typeof(Size),
            typeof(OccurrenceContainer),
            new FrameworkPropertyMetadata(new Size()));

        /// <summary>
        /// Public identifier for reading and binding; writing still requires the private key above.
        /// </summary>
        internal static readonly DependencyProperty DesireSizeForUnboundedHeightProperty = DesireSizeForUnboundedHeightPropertyKey.DependencyProperty;

        internal Size DesireSizeForUnboundedHeight
        {
            get => (Size)GetValue(DesireSizeForUnboundedHeightPropertyKey.DependencyProperty);
            private set => SetValue(DesireSizeForUnboundedHeightPropertyKey, value);
        }
        #endregion

        #region PreviousMeasureWidth
        /// <summary>
        /// Both layout flags are set, so changing this width invalidates the container's measure
        /// and arrange.
        /// </summary>
        public static readonly DependencyProperty PreviousMeasureWidthProperty = DependencyProperty.Register(
            nameof(PreviousMeasureWidth),
            typeof(double),
            typeof(OccurrenceContainer),
            new FrameworkPropertyMetadata(defaultValue: 0d, flags: FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

        public double PreviousMeasureWidth
        {
            get => (double)GetValue(PreviousMeasureWidthProperty);
            set => SetValue(PreviousMeasureWidthProperty, value);
        }
        #endregion

        #region Occurrence
        /// <summary>
        /// Bound one-way into the panel. Recycle sets it to null, and the body mouse handlers test
        /// for null before they use it.
        /// </summary>
        public static readonly DependencyProperty OccurrenceProperty = DependencyProperty.Register(
              nameof(Occurrence),
              typeof(Occurrence),
              typeof(OccurrenceContainer),
              new PropertyMetadata(null));

        public Occurrence Occurrence
        {
            get => (Occurrence)GetValue(OccurrenceProperty);
            set => SetValue(OccurrenceProperty, value);
        }
        #endregion

        #region OccurrenceSegmentTimeSpan
        /// <summary>
        /// Defaults to DateTimeSpan.Null, and Recycle resets it to that value.
        /// </summary>
        public static readonly DependencyProperty OccurrenceSegmentTimeSpanProperty = DependencyProperty.Register(
              nameof(OccurrenceSegmentTimeSpan),
              typeof(DateTimeSpan),
              typeof(OccurrenceContainer),
              new PropertyMetadata(DateTimeSpan.Null));

        public DateTimeSpan OccurrenceSegmentTimeSpan
        {
            get => (DateTimeSpan)GetValue(OccurrenceSegmentTimeSpanProperty);
            set => SetValue(OccurrenceSegmentTimeSpanProperty, value);
        }
        #endregion

        #region Events

        #region OccurrenceBeginResizing
        /// <summary>
        /// Bubbles from the container so an ancestor can start the actual resize; the args carry
        /// the grabbed boundary, the triggering mouse args and the occurrence.
        /// </summary>
        internal static readonly RoutedEvent OccurrenceBeginResizingEvent = EventManager.RegisterRoutedEvent(
            nameof(OccurrenceBeginResizing),
            RoutingStrategy.Bubble,
            typeof(OccurrenceBeginResizingEventArgs),
            typeof(OccurrenceContainer));

        internal event RoutedEventHandler OccurrenceBeginResizing
        {
            add => AddHandler(OccurrenceBeginResizingEvent, value);
            remove => RemoveHandler(OccurrenceBeginResizingEvent, value);
        }
        #endregion

        #region OccurrenceBeginDragging
        /// <summary>
        /// Bubbling event raised once a body press has moved past the drag threshold; the args
        /// carry the mouse args and the occurrence.
        /// </summary>
        internal static readonly RoutedEvent OccurrenceBeginDraggingEvent = EventManager.RegisterRoutedEvent(
            nameof(OccurrenceBeginDragging),
            RoutingStrategy.Bubble,
            typeof(OccurrenceBeginDraggingEventArgs),
            typeof(OccurrenceContainer));

        internal event RoutedEventHandler OccurrenceBeginDragging
        {
            add => AddHandler(OccurrenceBeginDraggingEvent, value);
            remove => RemoveHandler(OccurrenceBeginDraggingEvent, value);
        }
        #endregion

        #region OccurrenceEndInlineEdit
        /// <summary>
        /// Raised both on cancel (Escape) and on commit (Enter or lost focus); the args carry the
        /// occurrence, the edited text and a flag passed as terminateEdit.
        /// </summary>
        internal static readonly RoutedEvent OccurrenceEndInlineEditEvent = EventManager.RegisterRoutedEvent(
            nameof(OccurrenceEndInlineEdit),
            RoutingStrategy.Bubble,
            typeof(OccurrenceEndInlineEditEventArgs),
            typeof(OccurrenceContainer));

        internal event RoutedEventHandler OccurrenceEndInlineEdit
        {
            add => AddHandler(OccurrenceEndInlineEditEvent, value);
            remove => RemoveHandler(OccurrenceEndInlineEditEvent, value);
        }
        #endregion

        #endregion

        #region DisplayMode
        /// <summary>
        /// Edit is the inline rename state; keyboard, wheel, focus and preview-mouse handling all
        /// branch on it, and the value is bound into the panel.
        /// </summary>
        public static readonly DependencyProperty DisplayModeProperty = DependencyProperty.Register(
              nameof(DisplayMode),
              typeof(OccurrenceDisplayMode),
              typeof(OccurrenceContainer),
              new FrameworkPropertyMetadata(OccurrenceDisplayMode.Default, flags: FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

        public OccurrenceDisplayMode DisplayMode
        {
            get => (OccurrenceDisplayMode)GetValue(DisplayModeProperty);
            set => SetValue(DisplayModeProperty, value);
        }
        #endregion

        #region IsInDragMode
        public static readonly DependencyProperty IsInDragModeProperty = DependencyProperty.Register(
              nameof(IsInDragMode),
              typeof(bool),
              typeof(OccurrenceContainer),
              new FrameworkPropertyMetadata(false, flags: FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

        public bool IsInDragMode
        {
            get => (bool)GetValue(IsInDragModeProperty);
            set => SetValue(IsInDragModeProperty, value);
        }
        #endregion

        #region StatusIndicatorHeightRatio
        /// <summary>
        /// Forwarded to the panel by binding; changing it re-runs this control's measure and
        /// arrange.
        /// </summary>
        public static readonly DependencyProperty StatusIndicatorHeightRatioProperty = DependencyProperty.Register(
              nameof(StatusIndicatorHeightRatio),
              typeof(double),
              typeof(OccurrenceContainer),
              new FrameworkPropertyMetadata(0d, flags: FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

        public double StatusIndicatorHeightRatio
        {
            get => (double)GetValue(StatusIndicatorHeightRatioProperty);
            set => SetValue(StatusIndicatorHeightRatioProperty, value);
        }
        #endregion

        #region StatusIndicatorTopOffsetRatio
        public static readonly DependencyProperty StatusIndicatorTopOffsetRatioProperty = DependencyProperty.Register(
              nameof(StatusIndicatorTopOffsetRatio),
              typeof(double),
              typeof(OccurrenceContainer),
              new FrameworkPropertyMetadata(0d, flags: FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange));

        public double StatusIndicatorTopOffsetRatio
        {
            get => (double)GetValue(StatusIndicatorTopOffsetRatioProperty);
            set => SetValue(StatusIndicatorTopOffsetRatioProperty, value);
        }
        #endregion

        #region IsSelected
        /// <summary>
        /// The change callback runs only when the value actually changes, so setting true on an
        /// already selected container raises nothing.
        /// </summary>
        public static readonly DependencyProperty IsSelectedProperty = DependencyProperty.Register(
              nameof(IsSelected),
              typeof(bool),
              typeof(OccurrenceContainer),
              new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange, IsSelectedPropertyChanged));

        public bool IsSelected
        {
            get => (bool)GetValue(IsSelectedProperty);
            set => SetValue(IsSelectedProperty, value);
        }

        /// <summary>
        /// Raises the ScheduleView selection-changed event for both selection and deselection.
        /// </summary>
        private static void IsSelectedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var occurrenceContainer = d as OccurrenceContainer;
            occurrenceContainer?.RaiseIsSelectedChanged();
        }
        #endregion

        #region InlineName
        /// <summary>
        /// Holds the text of the name being edited: set from Occurrence.Name on entering edit mode,
        /// compared with it on commit, and cleared by Recycle.
        /// </summary>
        public static readonly DependencyProperty InlineNameProperty = DependencyProperty.Register(
              nameof(InlineName),
              typeof(string),
              typeof(OccurrenceContainer),
              new PropertyMetadata(null));

        public string InlineName
        {
            get => (string)GetValue(InlineNameProperty);
            set => SetValue(InlineNameProperty, value);
        }
        #endregion

        #region ContainsStartOfOccurrence
        public static readonly DependencyProperty ContainsStartOfOccurrenceProperty = DependencyProperty.Register(
              nameof(ContainsStartOfOccurrence),
              typeof(bool),
              typeof(OccurrenceContainer),
              new PropertyMetadata(false));

        public bool ContainsStartOfOccurrence
        {
            get => (bool)GetValue(ContainsStartOfOccurrenceProperty);
            set => SetValue(ContainsStartOfOccurrenceProperty, value);
        }
        #endregion

        #region ContainsEndOfOccurrence
        public static readonly DependencyProperty ContainsEndOfOccurrenceProperty = DependencyProperty.Register(
              nameof(ContainsEndOfOccurrence),
              typeof(bool),
              typeof(OccurrenceContainer),
              new PropertyMetadata(false));

        public bool ContainsEndOfOccurrence
        {
            get => (bool)GetValue(ContainsEndOfOccurrenceProperty);
            set => SetValue(ContainsEndOfOccurrenceProperty, value);
        }
        #endregion

        #region MonthsViewIsFirst
        public static readonly DependencyProperty MonthsViewIsFirstProperty = DependencyProperty.Register(
              nameof(MonthsViewIsFirst),
              typeof(bool),
              typeof(OccurrenceContainer),
              new PropertyMetadata(false));

        public bool MonthsViewIsFirst
        {
            get => (bool)GetValue(MonthsViewIsFirstProperty);
            set => SetValue(MonthsViewIsFirstProperty, value);
        }
        #endregion

        #region MonthsViewIsLast
        public static readonly DependencyProperty MonthsViewIsLastProperty = DependencyProperty.Register(
              nameof(MonthsViewIsLast),
              typeof(bool),
              typeof(OccurrenceContainer),
              new PropertyMetadata(false));

        public bool MonthsViewIsLast
        {
            get => (bool)GetValue(MonthsViewIsLastProperty);
            set => SetValue(MonthsViewIsLastProperty, value);
        }
        #endregion

        #region ContainerType
        /// <summary>
        /// Chooses the resize cursor through GetAppointmentResizeCursor and is forwarded to the
        /// panel.
        /// </summary>
        public static readonly DependencyProperty ContainerTypeProperty = DependencyProperty.Register(
            nameof(ContainerType),
            typeof(AppointmentsContainerType),
            typeof(OccurrenceContainer),
            new PropertyMetadata(AppointmentsContainerType.FullMonthsView));

        public AppointmentsContainerType ContainerType
        {
            get => (AppointmentsContainerType)GetValue(ContainerTypeProperty);
            set => SetValue(ContainerTypeProperty, value);
        }
        #endregion

        /// <summary>
        /// Null when no gesture is pending; otherwise holds the press point, the pending kind
        /// (resize, move or rename) and, for resize, the grabbed edge.
        /// </summary>
        private OccurrenceContainer.IntermediaryEditState? editState;
        /// <summary>
        /// Selection state read before OnPreviewMouseDown sets IsSelected, which tells a first
        /// click on an occurrence apart from a click on one already selected.
        /// </summary>
        private bool wasSelectedOnPreviewMouseDown;

        /// <summary>
        /// The only visual child; created in the constructor and returned by GetVisualChild for any
        /// index.
        /// </summary>
        private OccurrenceContainerPanel occurrenceContainerPanel;

        #region Helper methods
        private void RaiseIsSelectedChanged()
        {
            // Uses ScheduleView's routed event with this container as source, so listeners can
            // find which container changed.
            var container = new RoutedEventArgs(ScheduleView.OccurrenceSelectionChangedEvent, this);
            RaiseEvent(container);
        }

        private void RaiseBeginResizingEvent(TimeBoundary boundary, MouseEventArgs e)
        {
            var beginResizingEventArgs = new OccurrenceBeginResizingEventArgs(OccurrenceContainer.OccurrenceBeginResizingEvent, boundary, e, Occurrence);
            RaiseEvent(beginResizingEventArgs);
        }

        private void RaiseBeginDraggingEvent(MouseEventArgs e)
        {
            var beginDraggingEventArgs = new OccurrenceBeginDraggingEventArgs(OccurrenceContainer.OccurrenceBeginDraggingEvent, e, Occurrence);
            RaiseEvent(beginDraggingEventArgs);
        }

        private void RaiseCancelInlineEditEvent()
        {
            // terminateEdit is always false here, whatever the edited text is.
            var endInlineEditEventArgs = new OccurrenceEndInlineEditEventArgs(OccurrenceContainer.OccurrenceEndInlineEditEvent, Occurrence, InlineName, terminateEdit: false);
            RaiseEvent(endInlineEditEventArgs);
        }

        internal void RaiseEndInlineEditEvent()
        {
            // Culture-insensitive comparison of the original and edited names; "Review" against
            // "Review" gives false, so the commit reports no change.
            bool valueHasChanged = !string.Equals(Occurrence.Name, InlineName, StringComparison.InvariantCulture);
            var endInlineEditEventArgs = new OccurrenceEndInlineEditEventArgs(OccurrenceContainer.OccurrenceEndInlineEditEvent, Occurrence, InlineName, valueHasChanged);
            RaiseEvent(endInlineEditEventArgs);
        }

        private void RaiseOccurrenceEditingEvent()
        {
            // Raised on double click with the occurrence as payload.
            var eventArgs = new OccurrenceEventArgs(ScheduleView.OccurrenceEditingEvent, Occurrence);
            RaiseEvent(eventArgs);
        }

        internal void RaiseOccurrenceToolTipClosingEvent()
        {
            // Uses ScheduleView's routed event with this container as source.
            var eventArgs = new OccurrenceRoutedEventArgs(ScheduleView.OccurrenceToolTipClosingEvent, this);
            RaiseEvent(eventArgs);
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Records a pending resize of the start edge at the press point and captures the mouse so
        /// later moves still reach OnMouseMove. The resize itself begins only when that method sees
        /// the threshold passed.
        /// </summary>
        private void ResizeStartBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Occurrence.IsReadOnly is false)
            {
                editState = new OccurrenceContainer.IntermediaryEditState(e.GetPosition(this), OccurrenceContainer.IntermediaryEditType.Resize, TimeBoundary.Start);
                Mouse.Capture(this);

                Cursor = ContainerType.GetAppointmentResizeCursor();
            }
        }

        /// <summary>
        /// Same as the start thumb, but for the end edge.
        /// </summary>
        private void ResizeEndBorder_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (Occurrence.IsReadOnly is false)
            {
                editState = new OccurrenceContainer.IntermediaryEditState(e.GetPosition(this), OccurrenceContainer.IntermediaryEditType.Resize, TimeBoundary.End);
                Mouse.Capture(this);

                Cursor = ContainerType.GetAppointmentResizeCursor();
            }
        }
        #endregion

        public OccurrenceContainer()
        {
            // The control itself does not take focus on click, yet it stays in tab navigation.
            Focusable = false;
            IsTabStop = true;

            // A zero delay makes ToolTipOpening, and so the ScheduleView tooltip event, fire as
            // soon as the pointer hovers.
            ToolTipService.SetInitialShowDelay(this, 0);

            // The panel keeps a reference to this container. The handler is attached here because
            // the thumbs exist only once the panel reports its child controls.
            occurrenceContainerPanel = new OccurrenceContainerPanel(this);
            occurrenceContainerPanel.ChildControlsCreated += OccurrenceContainerPanel_ChildControlsCreated;

            // Each of these one-way bindings makes the panel follow a container property; the
            // container is always the side that is set.
            occurrenceContainerPanel.SetBinding(OccurrenceContainerPanel.DisplayModeProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath(DisplayModeProperty),
                Mode = BindingMode.OneWay
            });

            occurrenceContainerPanel.SetBinding(OccurrenceContainerPanel.StatusIndicatorHeightRatioProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath(StatusIndicatorHeightRatioProperty),
                Mode = BindingMode.OneWay
            });

            occurrenceContainerPanel.SetBinding(OccurrenceContainerPanel.StatusIndicatorTopOffsetRatioProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath(StatusIndicatorTopOffsetRatioProperty),
                Mode = BindingMode.OneWay
            });

            occurrenceContainerPanel.SetBinding(OccurrenceContainerPanel.ContainerTypeProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath(ContainerTypeProperty),
                Mode = BindingMode.OneWay
            });

            occurrenceContainerPanel.SetBinding(OccurrenceContainerPanel.IsSelectedProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath(IsSelectedProperty),
                Mode = BindingMode.OneWay
            });

            occurrenceContainerPanel.SetBinding(OccurrenceContainerPanel.OccurrenceProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath(OccurrenceProperty),
                Mode = BindingMode.OneWay
            });

            occurrenceContainerPanel.SetBinding(OccurrenceContainerPanel.IsInDragModeProperty, new Binding()
            {
                Source = this,
                Path = new PropertyPath(IsInDragModeProperty),
                Mode = BindingMode.OneWay
            });

            // Registers the panel in the visual tree; VisualChildrenCount and GetVisualChild below
            // expose it to layout and rendering.
            AddVisualChild(occurrenceContainerPanel);

            // The container's own handlers for body clicks and tooltip opening.
            MouseLeftButtonDown += OccurrenceContainer_MouseLeftButtonDown;
            MouseLeftButtonUp += OccurrenceContainer_MouseLeftButtonUp;
            ToolTipOpening += OccurrenceContainer_ToolTipOpening;

            // Setting ToolTip this way so that the ToolTipOpening event gets triggered.
            // Also, it seems that there should be some content in ToolTip for the ToolTipOpening event to be triggered.
            ToolTip = string.Empty;
        }

        /// <summary>
        /// Handling the event stops the empty placeholder tooltip from showing; a ScheduleView
        /// event is raised in its place, with this container as source.
        /// </summary>
        private void OccurrenceContainer_ToolTipOpening(object sender, ToolTipEventArgs e)
        {
            e.Handled = true;

            var eventArgs = new OccurrenceRoutedEventArgs(ScheduleView.OccurrenceToolTipOpeningEvent, this);
            RaiseEvent(eventArgs);
        }

        private void OccurrenceContainer_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // On a double click the pending gesture and the selection flag are cleared, so the
            // following mouse-up does not arm rename. A rename already armed by the first click's
            // mouse-up no longer matches editState when its delay ends, so it does not start.
            if (e.ClickCount == 2)
            {
                editState = null;
                wasSelectedOnPreviewMouseDown = false;
                RaiseOccurrenceEditingEvent();
                e.Handled = true;
            }
            else if (Occurrence is not null && !Occurrence.IsReadOnly && editState is null)
            {
                // When the occurrence was already selected, the press is marked handled so it
                // stops routing further up.
                if (wasSelectedOnPreviewMouseDown)
                {
                    e.Handled = true;
                }
                
                // The move is only pending here; OnMouseMove turns it into a drag after the
                // pointer has travelled more than the threshold.
                Mouse.Capture(this);
                editState = new OccurrenceContainer.IntermediaryEditState(e.GetPosition(this), OccurrenceContainer.IntermediaryEditType.Move, TimeBoundary.Start);
            }
        }

        private void OccurrenceContainerPanel_ChildControlsCreated(object sender, EventArgs e)
        {
            // Connects the two edge thumbs to the handlers that record a pending resize.
            occurrenceContainerPanel.ResizeStartThumb.MouseLeftButtonDown += ResizeStartBorder_MouseLeftButtonDown;
            occurrenceContainerPanel.ResizeEndThumb.MouseLeftButtonDown += ResizeEndBorder_MouseLeftButtonDown;
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);

            // Only edit mode reacts: Escape discards the edit and Enter commits it. In both cases
            // DisplayMode returns to Default before the event is raised, and the key is marked
            // handled.
            if (DisplayMode == OccurrenceDisplayMode.Edit)
            {
                if (e.Key == Key.Escape)
                {
                    DisplayMode = OccurrenceDisplayMode.Default;
                    RaiseCancelInlineEditEvent();
                    e.Handled = true;
                }
                else if (e.Key == Key.Enter)
                {
                    DisplayMode = OccurrenceDisplayMode.Default;
                    RaiseEndInlineEditEvent();
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Every left-button release ends capture, the resize cursor and any pending move or
        /// resize. For example, clicking an editable occurrence that was already selected arms a
        /// Rename state at the release point and then waits 500 ms.
        /// </summary>
        private async void OccurrenceContainer_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            ReleaseMouseCapture();
            Cursor = null;
            editState = null;

            if (Occurrence is not null && !Occurrence.IsReadOnly && wasSelectedOnPreviewMouseDown)
            {
                var renameState = new OccurrenceContainer.IntermediaryEditState(e.GetPosition(this), OccurrenceContainer.IntermediaryEditType.Rename, TimeBoundary.End);
                editState = renameState;
                await Task.Delay(millisecondsDelay: 500);

                // Record equality compares values, not identity: a later Rename state with the
                // same point and boundary would also match. Another press or a double click clears
                // editState or replaces it, so the rename does not start.
                if (IsLoaded && IsSelected && editState == renameState)
                {
                    editState = null;
                    InlineName = Occurrence.Name;
                    // Asks the panel to put the caret where the user clicked.
                    occurrenceContainerPanel.SetCaretIndexToMousePosition = true;
                    DisplayMode = OccurrenceDisplayMode.Edit;
                    e.Handled = true;
                }
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            // Once the pointer has moved past the threshold, the pending gesture becomes exactly
            // one begin event for this press, because editState is cleared afterwards. A Rename
            // state never passes the check, so the exception covers only unknown kinds.
            if (editState is not null && editState.CanExitIntermediaryState(e.GetPosition(this)))
            {
                if (editState.EditType is OccurrenceContainer.IntermediaryEditType.Resize)
                {
                    RaiseBeginResizingEvent(editState.Boundary, e);
                }
                else if (editState.EditType is OccurrenceContainer.IntermediaryEditType.Move)
                {
                    RaiseBeginDraggingEvent(e);
                }
                else
                {
                    throw new InvalidOperationException($"Unrecognized value {editState.EditType}");
                }

                // Clears the resize cursor but keeps mouse capture; capture is released on the
                // mouse-up.
                Cursor = null;
                editState = null;
            }

            base.OnMouseMove(e);
        }

        public void Recycle()
        {
            // Clears every per-occurrence value so a reused container carries nothing from its
            // last occurrence. Leaving edit mode here raises no end-inline-edit event.
            DataContext = null;
            InlineName = null;
            DisplayMode = OccurrenceDisplayMode.Default;
            Occurrence = null;
            OccurrenceSegmentTimeSpan = DateTimeSpan.Null;

            editState = null;
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            // In edit mode the wheel event is marked handled, so bubbling handlers on ancestors
            // that skip handled events do not get it.
            if (DisplayMode == OccurrenceDisplayMode.Edit)
            {
                e.Handled = true;
            }

            base.OnMouseWheel(e);
        }

        protected override void OnPreviewMouseDown(MouseButtonEventArgs e)
        {
            // Read before the selection change below. Example: the first click on an unselected
            // occurrence stores false and then selects it, so its mouse-up does not arm rename; a
            // later single click stores true.
            wasSelectedOnPreviewMouseDown = IsSelected;

            // Selection by click happens only outside edit mode, so clicks inside the rename
            // editor leave selection alone.
            if (DisplayMode == OccurrenceDisplayMode.Default)
            {
                IsSelected = true;
            }

            base.OnPreviewMouseDown(e);
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            // Losing focus while editing commits the edit, unless focus has moved into the edit
            // box's context menu, which keeps editing open.
            if (DisplayMode == OccurrenceDisplayMode.Edit && occurrenceContainerPanel.TextBox.ContextMenu.IsKeyboardFocused is false)
            {
                DisplayMode = OccurrenceDisplayMode.Default;
                RaiseEndInlineEditEvent();
            }

            base.OnLostKeyboardFocus(e);
        }

        #region Overrides

        /// <summary>
        /// Matches the single panel added in the constructor.
        /// </summary>
        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index)
        {
            return occurrenceContainerPanel;
        }

        protected override Size MeasureOverride(Size constraint)
        {
            // The constraint is passed to the panel unchanged. A measure with infinite height also
            // stores the panel's natural size.
            occurrenceContainerPanel.Measure(constraint);

            if (constraint.Height == double.PositiveInfinity)
            {
                DesireSizeForUnboundedHeight = occurrenceContainerPanel.DesiredSize;
            }

            // The container asks for exactly what the panel wants.
            return occurrenceContainerPanel.DesiredSize;
        }

        protected override Size ArrangeOverride(Size arrangeBounds)
        {
            // The panel is stretched over the whole arranged area, whatever size it asked for.
            occurrenceContainerPanel.Arrange(new Rect(new Point(0, 0), arrangeBounds));

            return arrangeBounds;
        }
        #endregion

        /// <summary>
        /// Boundary is read only for Resize; Move and Rename supply a fixed value.
        /// </summary>
        private record IntermediaryEditState(Point StartingPoint, OccurrenceContainer.IntermediaryEditType EditType, TimeBoundary Boundary)
        {
            /// <summary>
            /// Distance in device-independent units, as given by GetPosition, that the pointer must
            /// exceed on either axis.
            /// </summary>
            private const double DragDelta = 10d;

            /// <summary>
            /// Example: press at (100,50). A move to (108,61) returns true because the Y change is
            /// 11. A move to (110,60) returns false because neither change exceeds 10. Rename
            /// states always return false.
            /// </summary>
            public bool CanExitIntermediaryState(Point point)
            {
                if (EditType is not OccurrenceContainer.IntermediaryEditType.Rename)
                {
                    return Math.Abs(StartingPoint.X - point.X) > DragDelta || Math.Abs(StartingPoint.Y - point.Y) > DragDelta;
                }

                return false;
            }
        }

        /// <summary>
        /// The kinds of gesture a press can leave pending until movement or a timeout settles it.
        /// </summary>
        private enum IntermediaryEditType 
        {
            Resize,
            Move,
            Rename
        }
    }
}
