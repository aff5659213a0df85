namespace QuareFen.Cloud.DataStorage
{
	/// <summary>
	/// Locations and names of the cloud files store and the downloaded documents.
	/// </summary>
	public sealed class CloudFilesStorePaths
	{
		public CloudFilesStorePaths(string applicationDataDirectory, string cloudDataDirectory, string downloadedCloudFilesDirectory, string cloudFilesStorePath, string cloudFilesTempPath)
		{
			ApplicationDataDirectory = applicationDataDirectory;
			CloudDataDirectory = cloudDataDirectory;
			DownloadedCloudFilesDirectory = downloadedCloudFilesDirectory;
			CloudFilesStorePath = cloudFilesStorePath;
			CloudFilesTempPath = cloudFilesTempPath;
		}

		public string ApplicationDataDirectory { get; }
		public string CloudDataDirectory { get; }
		public string DownloadedCloudFilesDirectory { get; }
		public string CloudFilesStorePath { get; }
		public string CloudFilesTempPath { get; }
	}
}
