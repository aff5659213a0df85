using System.IO;

namespace QuareFen.Windows;

/// <summary>
/// Per-instance crash report queue layout:
/// <c>%LOCALAPPDATA%\&lt;Product&gt;\UnsentCrashReports\&lt;pid&gt;\</c>.
/// Each running app handles only its own subfolder so concurrent instances
/// do not compete for the same report files.
/// </summary>
public static class CrashReportQueuePaths
{
	private const string QueueFolderName = "UnsentCrashReports";

	public static string GetQueueDirectory(string productDirectoryName)
	{
		return Path.Combine(MSEnvironment.GetProductDirectory(productDirectoryName), QueueFolderName);
	}

	/// <summary>
	/// The process id is formatted with the invariant culture, so the folder name is plain digits.
	/// </summary>
	public static string GetProcessQueueDirectory(string productDirectoryName, int processId)
	{
		return Path.Combine(
			GetQueueDirectory(productDirectoryName),
			processId.ToString(System.Globalization.CultureInfo.InvariantCulture));
	}
}
