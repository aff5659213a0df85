/*
 * Result of the Graph reconnect dialog; Dismissed is zero, so it is the default value.
 */
#nullable enable

namespace OfficeSuite.Organizer.App.ViewModels
{
    public enum GraphReconnectDialogResult
    {
        Dismissed,
        Reconnect
    }
}
