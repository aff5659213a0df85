/*
 * Enumerates mail or calendar layouts, and viewer or editor browser modes.
 */
namespace OfficeSuite.Organizer.Wpf.Controls.Browser;

public enum BrowserLayoutType
{
    Mail,
    Calendar,
}

public enum BrowserType
{
    Viewer,
    Editor
}
