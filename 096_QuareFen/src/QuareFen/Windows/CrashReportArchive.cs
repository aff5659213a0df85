using System;
using System.IO;
using System.IO.Compression;
using QuareFen.Logging;

namespace QuareFen.Windows;

/// <summary>
/// Packs the crash reports queued in a directory into one zip archive that the user can pass on.
/// </summary>
public static class CrashReportArchive
{
	/// <summary>
	/// Writes every file of the directory (not its subdirectories) into the archive, replacing a
	/// file already there. False, with nothing left behind, when the directory is missing or the
	/// archive can't be written.
	/// </summary>
	public static bool TryCreate(string reportDirectory, string archivePath)
	{
		if (!Directory.Exists(reportDirectory))
			return false;

		try
		{
			using (FileStream archiveStream = new FileStream(archivePath, FileMode.Create))
			using (ZipArchive archive = new ZipArchive(archiveStream, ZipArchiveMode.Create))
			{
				foreach (string report in Directory.GetFiles(reportDirectory))
				{
					ZipArchiveEntry entry = archive.CreateEntry(Path.GetFileName(report));
					using (Stream entryStream = entry.Open())
					using (FileStream reportStream = File.OpenRead(report))
						reportStream.CopyTo(entryStream);
				}
			}

			return true;
		}
		catch (Exception exception) when (exception is IOException || exception is UnauthorizedAccessException)
		{
			Log.WriteError(nameof(CrashReportArchive), $"The crash reports could not be archived: {exception.Message}");
			try
			{
				File.Delete(archivePath);
			}
			catch (Exception deleteException) when (deleteException is IOException || deleteException is UnauthorizedAccessException)
			{
			}

			return false;
		}
	}
}
