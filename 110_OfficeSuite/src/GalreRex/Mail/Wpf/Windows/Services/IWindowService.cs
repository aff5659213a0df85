/*
 * Base contract for a window shown with no arguments; IAccountSettingsWindowService builds on it.
 */
namespace GalreRex.Mail.Wpf.Windows.Services
{
    public interface IWindowService
    {
        void ShowWindow();
    }
}
