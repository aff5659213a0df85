/*
 * Enums for occurrence containers. Flag sets say what the start, middle and end parts show, and
 * plain enums give the edit kind, display mode and appointment image kinds.
 */
using System;
using System.Windows;
using System.Windows.Controls.Primitives;
using OfficeSuite.Organizer.Common;

namespace OfficeSuite.Organizer.Controls.ScheduleView;

[Flags]
public enum OccurrenceEndPartContents
{
    Empty = 0,
    EndTime = 1 << 0,
    Image = 1 << 1,
    SegmentDateContinuation = 1 << 2,
}

[Flags]
public enum OccurrenceStartPartContents
{
    Empty = 0,
    StartTime = 1 << 0,
    Text = 1 << 1,
    SegmentDateContinuation = 1 << 2,
}

public enum OccurrenceEditType
{
    Resize = 0,
    Move = 1,
    MoveCopy = 2,
    InlineAdd = 3,
}

[Flags]
public enum OccurrenceMidPartContents
{
    Empty = 0,
    Name = 1 << 0,
    Location = 1 << 1,
    Organizer = 1 << 2,
    Image = 1 << 3,
}

public enum OccurrenceDisplayMode
{
    Default,
    Edit,
    ResizeHandles,
}

[Flags]
public enum AppointmentImageType
{
    /// <summary>
    /// YouAreAttendee has value 0, so it is what a value with no flag bits set reads as.
    /// </summary>
    YouAreAttendee = 0,
    Recurrence = 1 << 0,
    RecurrenceException = 1 << 1,
    /// <summary>
    /// Alarms has value 3. It is the union of the two recurrence bits, not a bit of its own.
    /// </summary>
    Alarms = Recurrence | RecurrenceException,
}
