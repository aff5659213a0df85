/*
 * The action that prompted a recurrence choice dialog; Opening is 0.
 */
namespace OfficeSuite.Organizer.Wpf.Enums;

public enum RecurrenceChoiceDialogMode
{
    Opening,
    Deleting,
    Resizing,
    Dragging
}
