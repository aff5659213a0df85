/*
 * Names settings images; each Description attribute repeats its member name, except for None,
 * whose Description is empty.
 */
using System.ComponentModel;

namespace OfficeSuite.Organizer.App.ViewModels.FileMenu.Settings
{
    public enum SettingsImage
    {
        [Description("")]
        None,
        [Description("Settings")]
        Settings,
        [Description("MailPreferences")]
        MailPreferences,
        [Description("Shortcuts")]
        Shortcuts,
    }
}
