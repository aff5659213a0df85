/*
 * Shares a URI or a file with a display name and optional description, returning a string result.
 */
namespace QuareFen.Windows;

public interface IDataShareService
{
    Task<string> ShareUriAsync(Uri uri, string displayName, string? description = null, CancellationToken cancellationToken = default);
    Task<string> ShareFileAsync(string filePath, string fileName, string? description = null, CancellationToken cancellationToken = default);
}
