namespace OfficeSuite.Organizer.Wpf.Windows.Services
{
    /// <summary>
    /// Opens the keyboard shortcuts window (the file menu's shortcuts entry).
    /// </summary>
    public interface IShortcutsSettingsWindowService
    {
        void ShowWindow();
    }
}
