/*
 * Fetches the file listing for an app and version from a base URL, asynchronously with optional
 * cancellation.
 */
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.Windows;

public interface IUpdatePublisherService
{
    Task<AppFilesResponse> GetAppFilesAsync(string baseUrl, string app, string version, CancellationToken ct = default);
}
