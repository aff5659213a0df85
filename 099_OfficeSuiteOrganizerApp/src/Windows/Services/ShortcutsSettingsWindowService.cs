/*
 * Window service for the shortcuts settings window; its ShowDialog override simply returns true.
 */
using OfficeSuite.Organizer.Wpf.Windows.Services;

namespace OfficeSuite.Organizer.App.Windows.Services
{
    /// <inheritdoc />
    public class ShortcutsSettingsWindowService : WindowServiceBase<ShortcutsSettingsWindow>, IShortcutsSettingsWindowService
    {
        protected override bool ShowDialog() => true;
    }
}
