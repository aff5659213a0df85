/*
 * Exports diagnostics logs to a destination and asynchronously returns a string.
 */
namespace SynchronizerApp.Services;

public interface IDiagnosticsLogsExporter
{
    Task<string> Export(string destination);
}
