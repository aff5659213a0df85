/*
 * Resolves and caches where the single sign-on and publisher settings JSON files live. Packaged
 * deployments use the publisher storage folder. Other deployments use the local app data folder.
 * Each path is computed once per process on first request and then reused, so the deployment type
 * is read only then.
 */
using System.IO;
using QuareFen.Windows.WinRT;

namespace QuareFen.Windows;

public static class PublisherFilePaths
{
	private const string SingleSignOnFile = "SingleSignOn.json";
	private const string PublisherSettingsFileName = "Settings.json";

	private static string? singleSignOnSettingFile;
	private static string? publisherSettingsFilePath;

	public static bool TryGetSingleSignOnSettingFile(out string? filePath)
	{
		if (singleSignOnSettingFile == null)
		{
			if (DeploymentTypeDetector.DeploymentType.IsPackage())
			{
				try
				{
					singleSignOnSettingFile =
						Path.Combine(PublisherStorageFolder.Instance.Path, SingleSignOnFile);
				}
				catch (FileNotFoundException)
				{
					// The failure is not cached, so the next call retries the packaged lookup.
					QuareFen.Logging.Log.WriteError(nameof(PublisherFilePaths),
						"Single sign-on setting file cannot be found!");

					filePath = null;
					return false;
				}
			}
			else
			{
				singleSignOnSettingFile =
					Path.Combine(MSEnvironment.GetLocalAppDataFolderPath(), SingleSignOnFile);
			}
		}

		filePath = singleSignOnSettingFile;
		return true;
	}

	public static string GetPublisherSettingsFilePath()
	{
		if (publisherSettingsFilePath == null)
		{
			if (DeploymentTypeDetector.DeploymentType.IsPackage())
			{
				// Unlike the single sign-on lookup, errors here are not caught and reach the
				// caller.
				publisherSettingsFilePath = Path.Combine(PublisherStorageFolder.Instance.Path, PublisherSettingsFileName);
			}
			else
			{
				publisherSettingsFilePath =
					Path.Combine(MSEnvironment.GetLocalAppDataFolderPath(), PublisherSettingsFileName);
			}
		}

		return publisherSettingsFilePath;
	}
}
