/*
 * Supplies a Windows Forms NotifyIcon; the provider itself is disposable.
 */
using System.Windows.Forms;

namespace SynchronizerApp.Services;

public interface INotifyIconProvider : IDisposable
{
    NotifyIcon Provide();
}
