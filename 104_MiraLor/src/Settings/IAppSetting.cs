/*
 * Stores a window start rectangle and WindowState as read-write settings.
 */
using System.Windows;

namespace MiraLor.Settings
{
    public interface IAppSetting
    {
        IRectangle WindowStartPosition { get; set; }
        WindowState WindowStartState { get; set; }
    }
}
