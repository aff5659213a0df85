/*
 * Creates one client lazily through the caller's factory and returns that same instance until
 * disposal; a lock guards both creation and release. Disposal takes the client out under the lock,
 * then disposes it outside the lock, asynchronously when the client supports it. Dispose waits up
 * to two seconds and logs instead of throwing.
 */
using System;
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Framework;
using System.Threading.Tasks;

namespace OfficeSuite.Organizer.Core.Notifications;
public sealed class GraphNotificationsClientContainer(OfficeSuite.Framework.ILogger logger) : IGraphNotificationsClientContainer
{
    public object GetOrCreate(Func<object> clientFactory)
    {
        lock (gate)
        {
            // The factory runs inside the lock, so concurrent callers share one client; a null
            // result triggers the factory again on the next call.
            return client ??= clientFactory();
        }
    }

    public async ValueTask DisposeAsync()
    {
        object? toDispose;

        lock (gate)
        {
            toDispose = client;
            client = null;
        }

        if (toDispose is IAsyncDisposable asyncDisposable)
        {
            await asyncDisposable.DisposeAsync().ConfigureAwait(false);
        }
        else if (toDispose is IDisposable disposable)
        {
            disposable.Dispose();
        }
    }

    public void Dispose()
    {
        try
        {
            if (!DisposeAsync().AsTask().Wait(DisposeTimeout))
            {
                logger.LogWarn("GraphNotificationsClientContainer: DisposeAsync didn't complete in the allotted interval");
            }
        }
        catch (Exception ex)
        {
            logger.LogError(ex);
        }
    }

    private object? client;
    private readonly object gate = new object();
    private static readonly TimeSpan DisposeTimeout = TimeSpan.FromSeconds(2);
}
