/*
 * Handles mouse and keyboard editing of occurrences on a TimePanel: resizing, dragging,
 * Ctrl-dragging a copy, and creating a new occurrence inline by typing or pressing Enter. One
 * OccurrenceEditState holds the original occurrence and the current preview. A begin event creates
 * that state, each mouse move recomputes the preview through RefreshEditInternal, and mouse up,
 * Escape, right click, window deactivation or an outside change to the item collection ends it
 * through CommitChanges, CancelChanges or EndEdit. While an edit runs, the preview is removed from
 * and re-added to the surface, and the selection is rewritten to follow it. Outcomes are reported
 * as routed events raised on the surface and as internal C# events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using OfficeSuite.Organizer.Common;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Organizer.Controls.ScheduleView;

/// <summary>
/// Class containing all logic for editing appointments via mouse.
/// </summary>
internal class EditOccurrenceHandler
{
    /// <summary>
    /// Supplies the input events this class listens to, hosts the preview occurrences that are
    /// added and removed, and holds mouse capture during a drag or resize.
    /// </summary>
    private readonly TimePanel surface;
    /// <summary>
    /// The ScheduleView seen through its selection interface; its SelectedItems may be null, so
    /// every access goes through the null-conditional operator.
    /// </summary>
    private readonly ISelectedItemsSource selectedItemsSource;
    /// <summary>
    /// Null whenever no edit is in progress, and IsEditing is derived from it. EndEdit, inline
    /// commit and CancelInlineOccurrence set it back to null.
    /// </summary>
    private OccurrenceEditState? editState;

    /// <summary>
    /// The slot at which the user began a drag or resize operation.  Is used to
    /// determine the anchor of the relative movement caused by the edit. This is
    /// set in the mouse down event for the controls and cleared back to null
    /// by the mouse up event.
    /// </summary>
    private DateTimeSpan anchorClickSlot;

    /// <summary>
    /// True only inside RaiseSurfaceEvent. Handlers that run synchronously because of this class's
    /// own routed events, such as a collection change or a window deactivation, check it so they do
    /// not cancel the edit that raised the event.
    /// </summary>
    private bool isRaisingEvent;
    private bool debug;

    /// <summary>
    /// The preview copy of the occurrence as it looks under the pointer right now; it differs from
    /// editState.Original once the user has moved or resized.
    /// </summary>
    protected Occurrence? EditingOccurrence => editState?.Current;

    public bool IsEditing => EditingOccurrence is not null;

    /// <summary>
    /// Updating fires on every change of the preview, Updated fires after a committed time change
    /// that no handler cancelled, and UpdateCancelled fires on Escape, right click, deactivation or
    /// a conflicting collection change.
    /// </summary>
    internal event EventHandler<OccurrenceUpdateEventArgs>? OccurrenceUpdating;
    internal event EventHandler<OccurrenceUpdateEventArgs>? OccurrenceUpdated;
    internal event EventHandler<OccurrenceUpdateEventArgs>? OccurrenceUpdateCancelled;

    public EditOccurrenceHandler(TimePanel surface, ScheduleView scheduleView)
    {
        this.surface = surface;
        this.selectedItemsSource = scheduleView;

        surface.MouseMove += this.AppointmentsPanel_MouseMove;
        surface.MouseLeftButtonUp += this.AppointmentsPanel_MouseLeftButtonUp;
        surface.KeyUp += this.Surface_KeyUp;
        surface.KeyDown += this.Surface_KeyDown;
        surface.TextInput += this.Surface_TextInput;

        scheduleView.InternalItemsChanged.CollectionChanged += this.InternalItemsChanged_CollectionChanged;

        surface.AddHandler(OccurrenceContainer.OccurrenceBeginResizingEvent, new RoutedEventHandler(this.OnOccurrenceBeginResizing));
        surface.AddHandler(OccurrenceContainer.OccurrenceBeginDraggingEvent, new RoutedEventHandler(this.OnOccurrenceBeginDragging));
        // These three handlers pass true for handledEventsToo, so the anchor slot is recorded and
        // cleared even after an OccurrenceContainer has already marked the click as handled.
        surface.AddHandler(FrameworkElement.MouseLeftButtonDownEvent, new RoutedEventHandler(this.OnMouseLeftButtonDown), true);
        surface.AddHandler(FrameworkElement.MouseRightButtonDownEvent, new RoutedEventHandler(this.OnMouseRightButtonDown), true);
        surface.AddHandler(FrameworkElement.MouseLeftButtonUpEvent, new RoutedEventHandler(this.OnMouseLeftButtonUp), true);
        surface.AddHandler(OccurrenceContainer.OccurrenceEndInlineEditEvent, new RoutedEventHandler(this.OnOccurrenceEndInlineEdit));
    }

    /// <summary>
    /// Cancels the edit when the items collection is reset, or when an added or removed item has
    /// the same Id as the original. For example, a Reset during a drag removes both copies from the
    /// surface and raises OccurrenceUpdateCancelled.
    /// </summary>
    private void InternalItemsChanged_CollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        if (this.editState is not null && !this.isRaisingEvent)
        {
            // There is some edit state and the change in selected items
            // was not as some sort of reaction to the edit state changing.
            // Check to see if the occurrence being edited changed in a
            // way we know how to deal with -> cancel gracefully
            bool casesSatisfied =
                e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset
                || (e.OldItems?.OfType<Occurrence>().Any(x => this.editState.Original.Id.Equals(x.Id)) ?? false)
                || (e.NewItems?.OfType<Occurrence>().Any(x => this.editState.Original.Id.Equals(x.Id)) ?? false);

            if (casesSatisfied)
            {
                // Both the original and the preview are taken off the surface before the
                // cancellation is reported. EndEdit then clears the state and releases the mouse
                // capture.
                this.surface.RemoveOccurrence(this.editState.Original);
                this.surface.RemoveOccurrence(this.editState.Current);

                this.OccurrenceUpdateCancelled?.Invoke(this, new OccurrenceUpdateEventArgs(this.editState.Current, this.editState.Original, this.editState.Type));
                this.EndEdit();
            }
        }
    }

    /// <summary>
    /// A right click abandons a running drag or resize; when nothing is being edited, CancelChanges
    /// does nothing.
    /// </summary>
    private void OnMouseRightButtonDown(object sender, RoutedEventArgs e)
    {
        this.CancelChanges();
    }

    /// <summary>
    /// Only clicks that land inside an OccurrenceContainer set the anchor. That slot later becomes
    /// the OriginSlot of a drag in OnOccurrenceBeginDragging, and the panel returned by the hit
    /// test is discarded.
    /// </summary>
    private void OnMouseLeftButtonDown(object sender, RoutedEventArgs e)
    {
        if (e.OriginalSource is UIElement originalSource
            && originalSource.FindParent<OccurrenceContainer>() is not null)
        {
            var mouseEventArgs = (MouseEventArgs)e;
            // Adapts MouseEventArgs.GetPosition to the Func shape that the surface hit test
            // expects.
            var mousePosition = (IInputElement element) => mouseEventArgs.GetPosition(element);
            this.anchorClickSlot = this.GetSpanAtPoint(mousePosition, out _);
        }
    }

    private void OnMouseLeftButtonUp(object sender, RoutedEventArgs e)
    {
        if (e.OriginalSource is UIElement originalSource
        && originalSource.FindParent<OccurrenceContainer>() is not null)
        {
            // Clears the anchor when the button is released over a container, so a later drag
            // needs a fresh mouse down.
            this.anchorClickSlot = DateTimeSpan.Null;
        }
    }

    /// <summary>
    /// Delegates the hit test to the surface and returns the slot span under the pointer, together
    /// with the AppointmentsPanel of the TimePanel that was hit, or null when no panel was hit.
    /// </summary>
    private DateTimeSpan GetSpanAtPoint(Func<IInputElement, Point> getPosition, out AppointmentsPanel? appointmentsPanelAtPoint)
    {
        var appointmentsSpan = this.surface.GetSpanAtPoint(getPosition, out var hitTimePanel);
        appointmentsPanelAtPoint = hitTimePanel?.AppointmentsPanel;
        return appointmentsSpan;
    }

    /// <summary>
    /// Copies the selection with ToList, so the snapshot stored in the edit state does not change
    /// as the selection is rewritten during the edit.
    /// </summary>
    private IReadOnlyList<Occurrence> GetSelectedItems()
    {
        return this.selectedItemsSource.SelectedItems?.ToList() ?? EmptyOccurrenceList;
    }

    /// <summary>
    /// A resize starts only when the pointer maps to a real slot on a panel; otherwise the event is
    /// ignored and no state is created. The mouse is captured so that moves and the button release
    /// reach the surface even outside the occurrence, and focus is set so that Escape and Ctrl
    /// reach the key handlers.
    /// </summary>
    private void OnOccurrenceBeginResizing(object sender, RoutedEventArgs e)
    {
        var args = (OccurrenceBeginResizingEventArgs)e;
        var point = args.MouseEventArgs.GetPosition;
        var appointmentsSpan = this.GetSpanAtPoint(point, out var appointmentsPanel);
        if (appointmentsSpan != DateTimeSpan.Null && appointmentsPanel is not null)
        {
            this.editState = new OccurrenceEditState(args.Occurrence, OccurrenceEditType.Resize, appointmentsSpan, args.TimeBoundary, this.GetSelectedItems());
            this.BeginEdit();
            this.SetCursor(appointmentsPanel);
            Mouse.Capture(this.surface);
            Keyboard.Focus(this.surface);
        }
    }

    private void OnOccurrenceBeginDragging(object sender, RoutedEventArgs e)
    {
        var args = (OccurrenceBeginDraggingEventArgs)e;
        var selectedItems = this.GetSelectedItems();
        var draggedTime = this.anchorClickSlot;
        // Keeps the account, id and recurrence id but draws a new generated value for the last
        // part of the Id, so the preview has an identity distinct from the original and both can
        // sit on the surface and be removed separately.
        var movingOccurrence = args.Occurrence with { Id = new OccurrenceId(args.Occurrence.Id.Account, args.Occurrence.Id.Id, args.Occurrence.Id.RecurrenceId, this.surface.OccurrenceIdGenerator.GetNewOccurrenceId()) };
        // The anchor recorded on mouse down becomes the OriginSlot, which GetMovedOccurrence uses
        // to keep the pointer's offset inside the occurrence.
        this.editState = new OccurrenceEditState(args.Occurrence, OccurrenceEditType.Move, draggedTime, TimeBoundary.Start, selectedItems)
        {
            Current = movingOccurrence,
        };
        this.BeginEdit();
        Mouse.Capture(this.surface);
        Keyboard.Focus(this.surface);
    }

    /// <summary>
    /// Switching away from the window cancels the edit, except when the deactivation happens while
    /// this class is raising one of its own routed events.
    /// </summary>
    private void Window_Deactivated(object? sender, EventArgs e)
    {
        if (!this.isRaisingEvent)
        {
            this.CancelChanges();
        }
    }

    /// <summary>
    /// The finally block resets the flag even if a handler throws, so later collection changes are
    /// not ignored for good.
    /// </summary>
    private void RaiseSurfaceEvent(RoutedEventArgs args)
    {
        this.isRaisingEvent = true;
        try
        {
            this.surface.RaiseEvent(args);
        }
        finally
        {
            this.isRaisingEvent = false;
        }
    }

    /// <summary>
    /// Ends a drag or resize. With no changes, the edit is cancelled, except for InlineAdd, which
    /// stays open for typing a name. MoveCopy raises OccurrenceCreated with the copy. Move or
    /// Resize to a new time raises OccurrenceEdited and puts the original back if a handler cancels
    /// it. A Move that ends at its starting time only reselects the original.
    /// </summary>
    private void AppointmentsPanel_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
    {
        if (this.IsEditing)
        {
            if (this.editState!.HasChanges)
            {
                if (this.editState.Type != OccurrenceEditType.MoveCopy)
                {
                    if (this.editState.Current.TimeSpan != this.editState.Original.TimeSpan)
                    {
                        if (this.editState.Type == OccurrenceEditType.Move)
                        {
                            // For a Move, both copies leave the surface, and the preview takes
                            // back the original's Id, so OccurrenceEdited reports the same
                            // identity with the new times. It is re-added without squishing only
                            // if the surface does not already hold it.
                            this.surface.RemoveOccurrence(this.editState.Original);
                            this.surface.RemoveOccurrence(this.editState.Current);

                            this.editState.Current = this.editState.Current with { Id = this.editState.Original.Id };

                            if (!this.surface.ContainsOccurrence(this.editState.Current))
                            {
                                this.surface.TryAddOccurrence(this.editState.Current, trySquish: false);
                            }
                        }

                        var args = new OccurrenceEditedEventArgs(ScheduleView.OccurrenceEditedEvent, this.EditingOccurrence!, this.editState.Original);
                        this.debug = true;
                        this.RaiseSurfaceEvent(args);
                        this.debug = false;
                        if (args.Data.Cancel)
                        {
                            this.surface.RemoveOccurrence(this.editState.Current);
                            if (this.editState.Type != OccurrenceEditType.MoveCopy)
                            {
                                // Put the Original back unless this edit type moved a copy (staying Original put)
                                this.surface.TryAddOccurrence(this.editState.Original, trySquish: this.editState.Type == OccurrenceEditType.Move);
                            }
                        }
                        else
                        {
                            // Raised only when no OccurrenceEdited handler set Cancel.
                            this.OccurrenceUpdated?.Invoke(this, new OccurrenceUpdateEventArgs(this.editState.Current, this.editState.Original, this.editState.Type));
                        }
                    }
                    else
                    {
                        if (this.editState.Type == OccurrenceEditType.Move)
                        {
                            // RefreshEditInternal dropped the original from the selection while
                            // the drag was away from its time, so it is selected again here.
                            this.selectedItemsSource.SelectedItems?.Add(this.editState.Original);
                        }
                    }
                }
                else
                {
                    // The copy leaves the surface and is announced through OccurrenceCreated with
                    // its generated Id.
                    this.surface.RemoveOccurrence(this.editState.Current);
                    var args = new OccurrenceEventArgs(ScheduleView.OccurrenceCreatedEvent, this.editState.Current);
                    this.RaiseSurfaceEvent(args);
                }

                // The edit is ended whether or not a handler cancelled the OccurrenceEdited event.
                this.CommitChanges();
            }
            else
            {
                if (this.editState.Type != OccurrenceEditType.InlineAdd)
                {
                    this.CancelChanges();
                }
            }
        }
    }

    /// <summary>
    /// Computes where a dragged occurrence lands. If the panel accepts it, the original's offset
    /// from the anchor slot is kept; for example, a start at 9:15 dragged from the 9:00 slot to the
    /// 11:00 slot becomes 11:15 with the same duration. If the panel accepts only the original, the
    /// original's offset, duration and AllDayEvent flag are used. Otherwise, the panel's default
    /// duration and all-day flag are applied from the slot start.
    /// </summary>
    private Occurrence GetMovedOccurrence(AppointmentsPanel appointmentsPanel,
        Occurrence occurrence,
        Occurrence originalOccurrence,
        DateTimeSpan originalSlotSpan,
        DateTimeSpan slotSpan)
    {
        Occurrence updatedOccurrence;
        if (appointmentsPanel.OccurrenceFilter(occurrence))
        {
            // The occurrence being dragged is allowed at the location, so no need to switch the
            // occurrence to a timed event
            var originInsetFromSpan = TimeSpan.Zero;
            // The offset is kept only if the original itself fits this panel; otherwise it stays
            // zero and the occurrence snaps to the start of the slot.
            if (appointmentsPanel.OccurrenceFilter(originalOccurrence))
            {
                if (appointmentsPanel.Orientation == Orientation.Horizontal)
                {
                    originInsetFromSpan = originalOccurrence.TimeSpan.Start - originalSlotSpan.Start;
                }
                else
                {
                    originInsetFromSpan = originalOccurrence.TimeSpan.Start - originalSlotSpan.Start;
                }
            }

            var ticks = slotSpan.Start.Ticks + originInsetFromSpan.Ticks;
            // Clamps the start so that start plus duration cannot pass DateTime.MaxValue and the
            // start is never negative, because the DateTime constructor throws on ticks outside
            // that range.
            ticks = Math.Max(Math.Min(ticks,
                    DateTime.MaxValue.Ticks - occurrence.TimeSpan.Interval.Ticks), 0);

            // The current date being hovered over plus the duration of the occurrence (since the slots
            // are okay) is past the maximum date so we have to move it back.
            var maxCompatibleTicks = DateTime.MaxValue.Ticks - occurrence.TimeSpan.Interval.Ticks;

            if (appointmentsPanel.Orientation == Orientation.Horizontal)
            {
                ticks = Math.Max(
                    Math.Min(ticks, maxCompatibleTicks + occurrence.TimeSpan.Start.TimeOfDay.Ticks), 0);
            }
            else
            {
                ticks = Math.Max(Math.Min(ticks, maxCompatibleTicks), 0);
            }

            var newStart = new DateTime(ticks);
            var timeSpan = new DateTimeSpan(newStart, newStart + occurrence.TimeSpan.Interval);
            updatedOccurrence = occurrence with { TimeSpan = timeSpan };
        }
        else
        {
            if (appointmentsPanel.OccurrenceFilter(originalOccurrence))
            {
                // The all-day-event version of the occurrence being moved can be accommodated
                // at the point it is so make an all-day version of it
                var originInsetFromSpan = originalOccurrence.TimeSpan.Start - originalSlotSpan.Start;
                var ticks = slotSpan.Start.Ticks + originInsetFromSpan.Ticks;
                // The same clamp as above, using the original's duration, since the original's
                // length is what gets placed here.
                ticks = Math.Max(
                    Math.Min(ticks, DateTime.MaxValue.Ticks - originalOccurrence.TimeSpan.Interval.Ticks),
                    0);

                var timeSpan = new DateTimeSpan(
                    new DateTime(ticks),
                    new DateTime(ticks + originalOccurrence.TimeSpan.Interval.Ticks));

                // Brings back the original's all-day flag, which the current preview may have lost
                // over a panel that would not accept it.
                updatedOccurrence = occurrence with { TimeSpan = timeSpan, AllDayEvent = originalOccurrence.AllDayEvent };
            }
            else
            {
                // Neither version fits this panel, so the occurrence takes the panel's defaults,
                // starting at the hovered slot.
                updatedOccurrence = occurrence with
                {
                    TimeSpan = new DateTimeSpan(slotSpan.Start, slotSpan.Start.Add(appointmentsPanel.DefaultOccurrenceDuration)),
                    AllDayEvent = appointmentsPanel.DefaultOccurrenceIsAllDay,
                };
            }
        }

        return updatedOccurrence;
    }

    /// <summary>
    /// The resize cursor follows the panel's orientation through ToCursor.
    /// </summary>
    private void SetCursor(AppointmentsPanel appointmentsPanel)
    {
        this.surface.Cursor = appointmentsPanel.Orientation.ToCursor();
    }

    /// <summary>
    /// Sets the cursor, then lets the panel compute the new span from the current preview and the
    /// boundary stored when the resize began. If the resulting occurrence is not accepted by the
    /// panel, its AllDayEvent is replaced by the panel's default.
    /// </summary>
    private Occurrence GetResizedOccurrence(AppointmentsPanel appointmentsPanel, Occurrence occurrence, TimeBoundary boundary, DateTimeSpan slotSpan)
    {
        if (appointmentsPanel.OccurrenceFilter(occurrence))
        {
            // It's fine as whatever it is
            this.SetCursor(appointmentsPanel);
        }
        else
        {
            // Switching to an all-day event, so this is the vertical resize cursor
            this.surface.Cursor = Cursors.SizeNS;
        }

        var timeSpan = appointmentsPanel.GetResizedOccurrenceSpan(this.editState!.Current, this.editState.Boundary, slotSpan);
        var updatedOccurrence = occurrence with { TimeSpan = timeSpan };
        if (!appointmentsPanel.OccurrenceFilter(updatedOccurrence))
        {
            updatedOccurrence = occurrence with
            {
                TimeSpan = timeSpan,
                AllDayEvent = appointmentsPanel.DefaultOccurrenceIsAllDay,
            };
        }

        return updatedOccurrence;
    }

    /// <summary>
    /// Recomputes the preview from the pointer for a Resize, Move or MoveCopy; an InlineAdd ignores
    /// the pointer. A span whose Start and End both equal default counts as no hit and leaves the
    /// preview unchanged.
    /// </summary>
    private void RefreshEditInternal(Func<IInputElement, Point> getPoint)
    {
        if (this.editState!.Type != OccurrenceEditType.InlineAdd)
        {
            var appointmentsSpan = this.GetSpanAtPoint(getPoint, out var appointmentsPanel);
            if ((appointmentsSpan.Start != default || appointmentsSpan.End != default) && appointmentsPanel is not null)
            {
                var updatedOccurrence = this.editState.Type switch
                {
                    OccurrenceEditType.Resize => this.GetResizedOccurrence(appointmentsPanel, this.editState.Current, this.editState.Boundary, appointmentsSpan),
                    OccurrenceEditType.Move or OccurrenceEditType.MoveCopy => this.GetMovedOccurrence(appointmentsPanel, this.editState.Current, this.editState.Original, this.editState.OriginSlot, appointmentsSpan),
                    _ => throw new ArgumentException($"OccurrenceEditType {this.editState.Type} not yet supported!"),
                };

                // The surface and selection are touched only when the computed occurrence differs
                // from the current preview, so moving the pointer within one slot does no work.
                if (updatedOccurrence != this.EditingOccurrence)
                {
                    this.surface.RemoveOccurrence(this.editState.Current);

                    var oldState = this.editState.Current;
                    // Only the time span and all-day flag are copied, so the preview keeps its own
                    // Id and other properties.
                    this.editState.Current = this.editState.Current with { TimeSpan = updatedOccurrence.TimeSpan, AllDayEvent = updatedOccurrence.AllDayEvent };

                    // During a Move that is back at the original time, the preview is not re-added
                    // and the selection is left alone, so only the original shows. In every other
                    // case, the preview is added with squishing and replaces both the original and
                    // the previous preview in the selection.
                    if (this.editState.Type != OccurrenceEditType.Move || this.editState.Original.TimeSpan != this.editState.Current.TimeSpan)
                    {
                        this.selectedItemsSource.SelectedItems?.Remove(this.editState.Original);
                        this.surface.TryAddOccurrence(this.editState.Current, trySquish: true);
                        this.selectedItemsSource.SelectedItems?.Remove(oldState);
                        this.selectedItemsSource.SelectedItems?.Add(this.editState.Current);
                    }

                    // Reported even when the preview was not re-added, so listeners see the return
                    // to the original time.
                    this.OccurrenceUpdating?.Invoke(this, new OccurrenceUpdateEventArgs(this.editState.Current, this.editState.Original, this.editState.Type));
                }
            }
        }
    }

    /// <summary>
    /// Re-evaluates the edit from the current mouse position when no mouse move event has arrived.
    /// </summary>
    public void Refresh()
    {
        if (IsEditing)
        {
            RefreshEditInternal(Mouse.GetPosition);
        }
    }

    private void AppointmentsPanel_MouseMove(object sender, MouseEventArgs e)
    {
        if (this.IsEditing)
        {
            this.RefreshEditInternal(e.GetPosition);
        }
    }

    /// <summary>
    /// Deactivated is subscribed through WeakEventManager, so the window's event does not keep this
    /// handler alive through a strong reference.
    /// </summary>
    private void BeginEdit()
    {
        var window = Window.GetWindow(this.surface);
        if (window is not null)
        {
            WeakEventManager<Window, EventArgs>.AddHandler(window, nameof(Window.Deactivated), this.Window_Deactivated);
        }
    }

    /// <summary>
    /// Clears the state, cursor and capture. Callers that still need editState values must read
    /// them before calling this.
    /// </summary>
    private void EndEdit()
    {
        var window = Window.GetWindow(this.surface);
        if (window is not null)
        {
            WeakEventManager<Window, EventArgs>.RemoveHandler(window, nameof(Window.Deactivated), this.Window_Deactivated);
        }

        this.editState = null;
        this.surface.Cursor = null;
        this.surface.ReleaseMouseCapture();
    }

    private void CommitChanges()
    {
        if (this.IsEditing)
        {
            this.EndEdit();
        }
    }

    /// <summary>
    /// Reverts an edit. For Move and MoveCopy, the original was never removed from the surface, so
    /// it is only reselected; for a Resize, the original is added back with squishing. An InlineAdd
    /// is instead removed together with its placeholder.
    /// </summary>
    private void CancelChanges()
    {
        if (this.IsEditing)
        {
            if (this.editState!.Type != OccurrenceEditType.InlineAdd)
            {
                // Kept in locals because EndEdit nulls editState before the cancellation event is
                // raised.
                var editOccurrence = this.editState.Current;
                var originalOccurrence = this.editState.Original;
                var editType = this.editState.Type;
                this.surface.RemoveOccurrence(editOccurrence);

                if (this.editState.Type == OccurrenceEditType.Move || this.editState.Type == OccurrenceEditType.MoveCopy)
                {
                    // Put the original back into the selection
                    selectedItemsSource.SelectedItems?.Add(originalOccurrence);
                }
                else
                {
                    this.surface.TryAddOccurrence(originalOccurrence, trySquish: true);
                }

                this.EndEdit();
                this.OccurrenceUpdateCancelled?.Invoke(this, new OccurrenceUpdateEventArgs(editOccurrence, originalOccurrence, editType));
            }
            else
            {
                this.CancelInlineOccurrence();
            }
        }
    }

    /// <summary>
    /// Escape cancels. Ctrl switches a Move that has changes to MoveCopy. Enter while idle starts
    /// inline creation when nothing is selected, or raises OccurrenceEditing for the first selected
    /// item.
    /// </summary>
    private void Surface_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Escape)
        {
            this.CancelChanges();
        }
        else if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
        {
            // Requires HasChanges, so holding Ctrl before the drag has moved anything does not
            // start a copy.
            if (this.IsEditing && this.editState!.Type == OccurrenceEditType.Move && this.editState.HasChanges)
            {
                this.TransitionEditStateToMoveCopy();
            }
        }
        else if (e.Key == Key.Enter && !this.IsEditing)
        {
            // isEditing because this event is raised during inline event creation
            var occurrence = this.surface.ScheduleView.SelectedItems?.FirstOrDefault();
            if (occurrence is null)
            {
                this.TryStartInlineEventCreation(text: string.Empty);
            }
            else
            {
                var args = new OccurrenceEventArgs(ScheduleView.OccurrenceEditingEvent, occurrence);
                this.RaiseSurfaceEvent(args);
            }
        }
    }

    private void Surface_KeyUp(object sender, KeyEventArgs e)
    {
        // Releasing Ctrl turns a copy drag back into a plain move.
        if (e.Key == Key.LeftCtrl || e.Key == Key.RightCtrl)
        {
            if (this.IsEditing && this.editState!.Type == OccurrenceEditType.MoveCopy)
            {
                this.TransitionEditStateToMove();
            }
        }
    }

    /// <summary>
    /// Builds a MoveCopy state that keeps the original, the origin slot and the preview, with a
    /// fresh selection snapshot. The preview is put on the surface if it is absent, which is the
    /// case when a Move sits at the original time. The panel's measure is then invalidated so it
    /// lays out again.
    /// </summary>
    private void TransitionEditStateToMoveCopy()
    {
        var newEditState = new OccurrenceEditState(this.editState!.Original, OccurrenceEditType.MoveCopy, this.editState.OriginSlot, TimeBoundary.Start, this.GetSelectedItems())
        {
            Current = this.editState.Current,
        };

        if (!this.surface.ContainsOccurrence(this.editState.Current))
        {
            this.surface.TryAddOccurrence(this.editState.Current, trySquish: true);
        }

        this.surface.AppointmentsPanel.InvalidateMeasure();

        this.editState = newEditState;
    }

    private void TransitionEditStateToMove()
    {
        var newEditState = new OccurrenceEditState(this.editState!.Original, OccurrenceEditType.Move, this.editState.OriginSlot, TimeBoundary.Start, this.GetSelectedItems())
        {
            Current = this.editState.Current,
        };

        // Back at the original time, the preview is removed so only the original shows, matching
        // how RefreshEditInternal renders a Move.
        if (this.editState.Original.TimeSpan == this.editState.Current.TimeSpan)
        {
            this.surface.RemoveOccurrence(this.editState.Current);
        }

        this.surface.AppointmentsPanel.InvalidateMeasure();

        this.editState = newEditState;
    }

    /// <summary>
    /// inlineName is filled from the state even when the method returns false, and it is null when
    /// no edit exists.
    /// </summary>
    public bool IsInlineOccurrence(Occurrence occurrence, out string? inlineName)
    {
        inlineName = this.editState?.InlineText;
        return this.IsEditing && this.editState!.Type == OccurrenceEditType.InlineAdd && this.editState.Current == occurrence;
    }

    /// <summary>
    /// True only while a Move has carried the original away from its starting time span.
    /// </summary>
    public bool IsOccurrenceInDragMode(Occurrence occurrence)
    {
        // Edit state for dragging is moving, where there are changes to the
        // occurrence
        return this.IsEditing &&
            this.editState!.Type == OccurrenceEditType.Move &&
            this.editState.Original == occurrence &&
            this.editState.Original.TimeSpan != this.editState.Current.TimeSpan;
    }

    /// <summary>
    /// Takes the span from SelectedPeriod, else from the first selected item, else leaves it as
    /// DateTimeSpan.Null. The occurrence is all-day in month view or when both ends fall exactly on
    /// midnight; for example, a span from 00:00 to 00:00 the next day gives zero remainders, while
    /// a start at 09:00 does not.
    /// </summary>
    private Occurrence CreateInlineOccurrence()
    {
        // If the user had left-clicked on the view to have it select a time, respect that choice
        DateTimeSpan occurrenceSpan = DateTimeSpan.Null;
        if (this.surface.ScheduleView.SelectedPeriod != DateTimeSpan.Null)
        {
            occurrenceSpan = this.surface.ScheduleView.SelectedPeriod;
        }
        else if (this.surface.ScheduleView.SelectedItems?.Any() == true)
        {
            // "apply to current entry with defaults" - we still need to set defaults in case a
            // double click selected a spot past the end of the day
            occurrenceSpan = this.surface.ScheduleView.SelectedItems.First().TimeSpan;
        }

        var allDayEvent = this.surface.ScheduleView.ViewType == ViewType.MonthView ||
            (occurrenceSpan.Start.Ticks % TimeSpan.TicksPerDay == 0 && occurrenceSpan.End.Ticks % TimeSpan.TicksPerDay == 0);

        // Starts from the view's placeholder but resets the name, organizer, status and meeting
        // fields, and uses a null account, zero ids and a new generated value for the Id.
        var defaultOccurrence = this.surface.ScheduleView.NewOccurrencePlaceholder with
        {
            Id = new OccurrenceId(null, 0, 0, this.surface.OccurrenceIdGenerator.GetNewOccurrenceId()),
            AllDayEvent = allDayEvent,
            Name = string.Empty,
            OccurrenceType = OccurrenceType.Single,
            TimeSpan = occurrenceSpan,
            Location = null,
            OrganizerName = null,
            OrganizerAddress = null,
            IsReadOnly = false,
            EventStatus = ParticipationStatus.None,
            AttendeeStatus = ParticipationStatusLight.None,
            IsMeeting = false,
            ComponentId = string.Empty,
        };

        return defaultOccurrence;
    }

    /// <summary>
    /// Raises the cancellable InlineOccurrenceCreating event. If it is not cancelled and the
    /// surface has room, the placeholder is shown and an InlineAdd state is stored with the typed
    /// text. The selection snapshot is taken before the selection is cleared, so cancelling can
    /// restore it. Returns true only when creation started.
    /// </summary>
    private bool TryStartInlineEventCreation(string text)
    {
        bool startedInlineCreation = false;

        var args = new CancellableEventArgs(ScheduleView.InlineOccurrenceCreatingEvent);
        this.RaiseSurfaceEvent(args);
        if (args.Data.Cancel == false)
        {
            var defaultOccurrence = this.CreateInlineOccurrence();
            if (this.surface.CanAddInlineOccurrence(defaultOccurrence))
            {
                // If the occurrence won't collide, show it
                this.surface.TryAddOccurrence(defaultOccurrence, trySquish: true);
                this.editState = new OccurrenceEditState(defaultOccurrence, OccurrenceEditType.InlineAdd, defaultOccurrence.TimeSpan, TimeBoundary.Start, this.GetSelectedItems(), text);
                selectedItemsSource.SelectedItems?.Clear();

                startedInlineCreation = true;
            }
        }

        return startedInlineCreation;
    }

    /// <summary>
    /// While idle, the first printable text typed on the surface starts inline creation with that
    /// text; text starting with a control character is ignored.
    /// </summary>
    private void Surface_TextInput(object sender, TextCompositionEventArgs args)
    {
        if (this.IsEditing == false)
        {
            if (!string.IsNullOrEmpty(args.Text)
                && !char.IsControl(args.Text[0]))
            {
                this.TryStartInlineEventCreation(args.Text);
            }
        }
    }

    /// <summary>
    /// A commit during inline creation removes the placeholder, clears the state directly and
    /// raises OccurrenceCreated with the typed name. A commit with no edit running raises
    /// OccurrenceEdited as a rename of an existing occurrence. A discard during creation removes
    /// the placeholder. In all cases, focus returns to the surface so Enter and typing reach the
    /// key handlers again.
    /// </summary>
    private void OnOccurrenceEndInlineEdit(object sender, RoutedEventArgs e)
    {
        var args = (OccurrenceEndInlineEditEventArgs)e;
        if (args.CommitChanges)
        {
            var updatedOccurrence = args.Occurrence with { Name = args.InlineName, };
            if (this.IsEditing)
            {
                this.surface.RemoveOccurrence(args.Occurrence);
                this.editState = null;

                var createEventArgs = new OccurrenceEventArgs(ScheduleView.OccurrenceCreatedEvent, updatedOccurrence);
                this.RaiseSurfaceEvent(createEventArgs);
            }
            else
            {
                var editEventArgs = new OccurrenceEditedEventArgs(ScheduleView.OccurrenceEditedEvent, updatedOccurrence, args.Occurrence);
                this.RaiseSurfaceEvent(editEventArgs);
            }
        }
        else if (this.IsEditing)
        {
            this.CancelInlineOccurrence();
        }

        Keyboard.Focus(this.surface);
    }

    /// <summary>
    /// Removes the placeholder and adds back every item that was selected when inline creation
    /// began.
    /// </summary>
    private void CancelInlineOccurrence()
    {
        if (this.EditingOccurrence is not null)
        {
            this.surface.RemoveOccurrence(this.EditingOccurrence);

            // Restore selection
            foreach (var occurrence in this.editState!.SelectionSnapshot)
            {
                this.selectedItemsSource.SelectedItems?.Add(occurrence);
            }

            this.editState = null;
        }
    }

    /// <summary>
    /// Shared empty result returned by GetSelectedItems when the source has no selection list.
    /// </summary>
    private static IReadOnlyList<Occurrence> EmptyOccurrenceList = [];
}
