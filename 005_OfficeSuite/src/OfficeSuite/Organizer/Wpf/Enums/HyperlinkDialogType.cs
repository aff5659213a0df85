/*
 * Selects insert or edit mode; Insert is 0, which is the default.
 */
namespace OfficeSuite.Organizer.Wpf.Enums;

public enum HyperlinkDialogType
{
    Insert,
    Edit
}
