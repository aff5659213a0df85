using System.Collections.Generic;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView;

/// <summary>
/// One edit of an occurrence with the mouse or inline: the occurrence as it was, as it is now,
/// the slot where the edit began, the boundary being resized and the selection before the edit.
/// HasChanges turns true once the current occurrence has been given another time span.
/// </summary>
internal class OccurrenceEditState
{
    private Occurrence current;

    public OccurrenceEditState(Occurrence original, OccurrenceEditType type, DateTimeSpan originSlot, TimeBoundary boundary,
        IReadOnlyList<Occurrence> selectionSnapshot, string? inlineText = null)
    {
        Original = original;
        current = original;
        Type = type;
        OriginSlot = originSlot;
        Boundary = boundary;
        SelectionSnapshot = selectionSnapshot;
        InlineText = inlineText;
    }

    public Occurrence Original { get; }

    public Occurrence Current
    {
        get => current;
        set
        {
            HasChanges |= value.TimeSpan != current.TimeSpan;
            current = value;
        }
    }

    public OccurrenceEditType Type { get; }

    public DateTimeSpan OriginSlot { get; }

    public TimeBoundary Boundary { get; }

    public IReadOnlyList<Occurrence> SelectionSnapshot { get; }

    public string? InlineText { get; }

    public bool HasChanges { get; private set; }
}
