/*
 * Window service for ShortcutsSettingsWindow that adds nothing to WindowServiceBase except
 * returning true from its ShowDialog hook.
 */
using OfficeSuite.Organizer.Wpf.Windows.Services;

namespace OfficeSuite.Organizer.App.Windows.Services
{
    public class ShortcutsSettingsWindowService : WindowServiceBase<ShortcutsSettingsWindow>, IShortcutsSettingsWindowService
    {
        protected override bool ShowDialog() => true;

        public ShortcutsSettingsWindowService()
        {

        }
    }
}
