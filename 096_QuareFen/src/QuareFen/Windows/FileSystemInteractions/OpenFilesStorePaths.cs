namespace MiraLor.FileSystemInteractions
{
	/// <summary>
	/// Locations and names of the open files data store and its artifacts.
	/// </summary>
	public sealed class OpenFilesStorePaths
	{
		public OpenFilesStorePaths(string applicationDataDirectory, string openFilesDirectory, string openFilesStorePath, string openFilesLockPath, string openFilesTempPath)
		{
			ApplicationDataDirectory = applicationDataDirectory;
			OpenFilesDirectory = openFilesDirectory;
			OpenFilesStorePath = openFilesStorePath;
			OpenFilesLockPath = openFilesLockPath;
			OpenFilesTempPath = openFilesTempPath;
		}

		public string ApplicationDataDirectory { get; }
		public string OpenFilesDirectory { get; }
		public string OpenFilesStorePath { get; }
		public string OpenFilesLockPath { get; }
		public string OpenFilesTempPath { get; }
	}
}
