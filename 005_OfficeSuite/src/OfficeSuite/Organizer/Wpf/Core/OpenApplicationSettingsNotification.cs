using QuareFen.Wpf.InteractionRequest;

namespace OfficeSuite.Organizer.Wpf.Core;

/// <summary>
/// Asks the shell to open the application settings window, at the given category when one is named.
/// </summary>
public class OpenApplicationSettingsNotification : Notification
{
    public OpenApplicationSettingsNotification()
    {
    }

    public OpenApplicationSettingsNotification(ApplicationSettingsCategory category)
    {
        Category = category;
    }

    public ApplicationSettingsCategory Category { get; }
}
