/*
 * Creates one NotifyIcon on first request and returns the same instance on every later Provide
 * call. Disposing releases that icon if one was created, a second Dispose does nothing, and after
 * disposal Provide throws ObjectDisposedException.
 */
using System;
using System.Windows.Forms;

namespace SynchronizerApp.Services;

public class NotifyIconProvider : INotifyIconProvider
{
    private NotifyIcon notifyIcon;
    private bool disposed;

    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    public NotifyIcon Provide()
    {
        if (disposed)
        {
            throw new ObjectDisposedException(nameof(NotifyIconProvider));
        }

        return notifyIcon ??= new NotifyIcon();
    }

    protected virtual void Dispose(bool disposing)
    {
        if (disposed)
        {
            return;
        }

        if (disposing)
        {
            notifyIcon?.Dispose();
        }

        disposed = true;
    }
}
