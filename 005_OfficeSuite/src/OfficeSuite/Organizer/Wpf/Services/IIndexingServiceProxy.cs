/*
 * Connects to an indexing service and sends it string requests, getting string replies.
 * IsConnected lets callers check the link before sending. The proxy is disposable.
 */
namespace OfficeSuite.Organizer.Wpf.Services
{
    public interface IIndexingServiceProxy : IDisposable
    {
        bool IsConnected { get; }
        Task ConnectAsync(CancellationToken cancellationToken = default);
        Task<string> ProcessRequestAsync(string input);
    }
}
