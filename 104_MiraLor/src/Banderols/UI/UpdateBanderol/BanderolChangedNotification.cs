/*
 * Relays a searching-status signal between processes. NotifyListenersSearchingStatusHasChanged
 * broadcasts the constant 1 to other processes. Received messages carrying that value raise
 * SearchingStatusChanged on the dispatcher. Dispose detaches from the broadcaster, and repeated
 * calls do nothing.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Windows.Threading;
using System;
using System.Threading;

namespace MiraLor.Banderols.UI.UpdateBanderol;

public class BanderolChangedNotification : IDisposable
{
    private const long SearchingStatusMessage = 1L;

    private readonly IDispatcher dispatcher;
    private readonly ICrossProcessDataBroadcaster crossProcessDataBroadcaster;

    public event EventHandler<EventArgs> SearchingStatusChanged;

    public BanderolChangedNotification(IDispatcher dispatcher, ICrossProcessDataBroadcaster crossProcessDataBroadcaster)
    {
        this.dispatcher = dispatcher;
        this.crossProcessDataBroadcaster = crossProcessDataBroadcaster;

        this.crossProcessDataBroadcaster.MessageReceived += CrossProcessDataReceiver_MessageReceived;
    }
    public void NotifyListenersSearchingStatusHasChanged()
    {
        // Because broadcastToSelf is false, this process does not raise its own event for this
        // send.
        crossProcessDataBroadcaster.Send(SearchingStatusMessage, broadcastToSelf: false);
    }

    #region IDisposable Support
    private bool disposedValue = false;
    public void Dispose()
    {
        Dispose(disposing: true);
        GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                crossProcessDataBroadcaster.MessageReceived -= CrossProcessDataReceiver_MessageReceived;
            }

            disposedValue = true;
        }
    }
    #endregion

    /// <summary>
    /// Messages with any other Data value are ignored.
    /// </summary>
    private void CrossProcessDataReceiver_MessageReceived(object sender, Message e)
    {
        if (e.Data == SearchingStatusMessage)
        {
            dispatcher.InvokeAsync(() =>
            {
                // Volatile.Read takes one snapshot of the handler list, so an unsubscribe racing
                // with this call cannot leave a null delegate between the check and the invoke.
                Volatile.Read(ref SearchingStatusChanged)?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}
