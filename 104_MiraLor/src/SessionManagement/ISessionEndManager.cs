/*
 * Session end tracker that also handles Windows messages and exposes a settable session-ending
 * flag.
 */
using QuareFen.Windows.SessionManagement;
using QuareFen.Windows;

namespace MiraLor.SessionManagement
{
    public interface ISessionEndManager : ISessionEndTracker, IWindowsMessageHandler
    {
        bool IsSessionEnding { get; set; }
    }
}
