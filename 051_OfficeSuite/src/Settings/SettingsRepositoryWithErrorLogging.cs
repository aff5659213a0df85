/*
 * Common base for the application, dialog and shared repositories: the constructor forwards the
 * file name and handler factory to the library SettingsRepository and subscribes to three of its
 * events. Storage errors and write-statistics errors are written to the log, while a reached write
 * threshold sends one telemetry event listing the affected keys.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuareFen.Core.Contracts;
using QuareFen.Logging;
using QuareFen.LocalStorage;
using QuareFen.Telemetry;
using QuareFen.Threading;
using SettingsRepository = QuareFen.Configuration.LocalStorageSettings.SettingsRepository;

namespace OfficeSuite.Settings;

public class SettingsRepositoryWithErrorLogging : SettingsRepository
{
	private const string LogTag = nameof(SharedSettingsRepository);

	public SettingsRepositoryWithErrorLogging(string fileName, Func<string, Owned<ICrossProcessEventHandler>> crossProcessEventHandlerFactory)
		: base(fileName, true, crossProcessEventHandlerFactory)
	{
		Error += OfficeSuiteSettingsRepository_Error;
		WriteThresholdReached += SettingsRepository_WriteThresholdReached;
		KeyWriteStatisticsError += SettingsRepository_KeyWriteStatisticsError;
	}

	private void OfficeSuiteSettingsRepository_Error(object? sender, LocalStorageErrorEventArgs e)
	{
		Log.WriteError(LogTag, $"LocalStorage error has occurred: {e.Exception}");
	}

	private void SettingsRepository_WriteThresholdReached(object? sender, IReadOnlyList<Key> e)
	{
		// Each key becomes Category.Name on its own line, e.g.
		// "ITelreZoSettings.DriveCardClosedDateTime" and
		// "ITelreZoSettings.SetupDriveNotNowSelected" separated by a newline.
		string keys = string.Join(Environment.NewLine, e.Select(key => $"{key.Category}.{key.Name}").ToList());
		MsTelemetry.Instance.SendEvent("SettingsWriteThresholdReached", new Dictionary<string, object>() { { "Keys", keys } });
	}

	private void SettingsRepository_KeyWriteStatisticsError(object? sender, LocalStorageErrorEventArgs e)
	{
		Log.WriteError(LogTag, $"LocalStorage error has occurred while gathering write statistics: {e.Exception}");
	}
}
