/*
 * Shares a URI or a file through the system share sheet of the owner window. Each call builds a
 * package with the factory and runs a new sharer on it. Every failure is logged and sent to
 * telemetry, and the caller gets null rather than an exception.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;

namespace QuareFen.Windows;

public class DataShareService(IOwnerWindowHandle ownerWindow, ILogger logger, ITelemetry telemetry) : IDataShareService
{
	private readonly DataPackageFactory factory = new();

	public async Task<string?> ShareUriAsync(Uri uri, string? displayName, string? description = null, CancellationToken cancellationToken = default)
	{
		string? selectedApp = null;
		try
		{
			var hwnd = ownerWindow.Get();

			var dataPackage = factory.CreateUriDataPackage(uri, displayName, description);

			var packageSharer = new DataPackageSharer(dataPackage);

			selectedApp = await packageSharer.ShareAsync(hwnd, cancellationToken);
		}
		catch (Exception ex)
		{
			// The catch also takes cancellation of the token, so a cancelled share is logged as an
			// error and returns null.
			logger.LogError($"{nameof(DataShareService)}: Failed to share URL.", ex);
			telemetry.SendException(ex);
		}

		return selectedApp;
	}

	public async Task<string?> ShareFileAsync(string filePath, string fileName, string? description = null, CancellationToken cancellationToken = default)
	{
		string? selectedApp = null;

		try
		{
			var hwnd = ownerWindow.Get();

			var dataPackage = await factory.CreateFileDataPackage(filePath, fileName, description);

			var packageSharer = new DataPackageSharer(dataPackage);

			selectedApp = await packageSharer.ShareAsync(hwnd, cancellationToken);
		}
		catch (Exception ex)
		{
			logger.LogError($"{nameof(DataShareService)}: Failed to share File.", ex);
			telemetry.SendException(ex);
		}

		return selectedApp;
	}
}
