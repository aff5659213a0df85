#nullable enable

using System;
using System.IO;
using Windows.ApplicationModel;
using QuareFen.Cloud.DataStorage;
using QuareFen.Core;
using MiraLor.Cloud.DataStorage;
using MiraLor.FileSystemInteractions;

namespace QuareFen.Windows.FileSystemInteractions
{
	/// <summary>
	/// Describes and manages the local application data directory.
	/// </summary>
	public sealed class ProductDataLocation
	{
		/// <summary>
		/// These file names are read and written by other components through the path groups, so
		/// renaming one separates them from data already on disk.
		/// </summary>
		private const string OpenFilesDirectoryName = "OFM", OpenFilesFileName = "openfiles_v4.json", OpenFilesLockFileName = ".lock", OpenFilesTempFileName = "openfiles.tmp";
		private const string CloudDataDirectoryName = "CloudData", CloudFilesFileName = "cloudfiles_v3.json", CloudFilesLegacyFileName = "cloudfiles_v2.xml", CloudFilesTempFileName = "cloudfiles.tmp", DownloadedCloudFilesDirectoryName = "Files";

		/// <summary>
		/// Initializes a new instance of the <see cref="ProductDataLocation"/> class.
		/// </summary>
		/// <param name="productFolderName">The product folder name. See <see cref="ResolveProductFolderName"/> for additional details.</param>
		/// <param name="testDataFolderName">The test data folder name.</param>
		public ProductDataLocation(string productFolderName, string testDataFolderName)
			: this(ComposeApplicationDataDirectory(productFolderName, testDataFolderName))
		{
		}

		/// <summary>
		/// Builds every path once from the data root, so all properties stay consistent for the
		/// instance's lifetime. This constructor does not validate, so public entry points must
		/// check the root first.
		/// </summary>
		private ProductDataLocation(string applicationDataDirectory)
		{
			ApplicationDataDirectory = applicationDataDirectory;

			OpenFilesDirectory = Path.Combine(ApplicationDataDirectory, OpenFilesDirectoryName);
			OpenFilesStorePath = Path.Combine(OpenFilesDirectory, OpenFilesFileName);
			OpenFilesLockPath = Path.Combine(OpenFilesDirectory, OpenFilesLockFileName);
			OpenFilesTempPath = Path.Combine(OpenFilesDirectory, OpenFilesTempFileName);

			CloudDataDirectory = Path.Combine(ApplicationDataDirectory, CloudDataDirectoryName);
			CloudFilesStorePath = Path.Combine(CloudDataDirectory, CloudFilesFileName);
			CloudFilesLegacyStorePath = Path.Combine(CloudDataDirectory, CloudFilesLegacyFileName);
			CloudFilesTempPath = Path.Combine(CloudDataDirectory, CloudFilesTempFileName);
			DownloadedCloudFilesDirectory = Path.Combine(CloudDataDirectory, DownloadedCloudFilesDirectoryName);

			// The grouped paths take the same strings as the single properties, so the two always
			// agree.
			OpenFilesStorePaths = new OpenFilesStorePaths(ApplicationDataDirectory,
				OpenFilesDirectory,
				OpenFilesStorePath,
				OpenFilesLockPath,
				OpenFilesTempPath);

			// The legacy path is left out of this group and is only reachable through
			// CloudFilesLegacyStorePath.
			CloudFilesStorePaths = new CloudFilesStorePaths(ApplicationDataDirectory,
				CloudDataDirectory,
				DownloadedCloudFilesDirectory,
				CloudFilesStorePath,
				CloudFilesTempPath);
		}

		/// <summary>
		/// Path to the directory where all persisted application data is stored.
		/// </summary>
		public string ApplicationDataDirectory { get; }

		/// <summary>
		/// Path to the directory that manages open files data.
		/// </summary>
		public string OpenFilesDirectory { get; }

		/// <summary>
		/// Path to the open files store.
		/// </summary>
		public string OpenFilesStorePath { get; }

		/// <summary>
		/// Path to the open files lock file.
		/// </summary>
		public string OpenFilesLockPath { get; }

		/// <summary>
		/// Path to the open files temporary file.
		/// </summary>
		public string OpenFilesTempPath { get; }

		/// <summary>
		/// Groups locations and names of open files data store and artifacts.
		/// </summary>
		public OpenFilesStorePaths OpenFilesStorePaths { get; }

		/// <summary>
		/// Path to the directory that manages cloud data like documents and metadata files.
		/// </summary>
		public string CloudDataDirectory { get; }

		/// <summary>
		/// Path to the cloud files store.
		/// </summary>
		public string CloudFilesStorePath { get; }

		/// <summary>
		/// Path to the legacy cloud files store.
		/// </summary>
		public string CloudFilesLegacyStorePath { get; }

		/// <summary>
		/// Path to the cloud files store temporary file.
		/// </summary>
		public string CloudFilesTempPath { get; }

		/// <summary>
		/// Path to the directory that manages downloaded cloud documents.
		/// </summary>
		public string DownloadedCloudFilesDirectory { get; }

		/// <summary>
		/// Groups locations and names of cloud files and documents.
		/// </summary>
		public CloudFilesStorePaths CloudFilesStorePaths { get; }



		/// <summary>
		/// Gets an instance of <see cref="ProductDataLocation"/> that owns the specified local application data directory.
		/// </summary>
		/// <param name="applicationDataDirectory">The local data directory.</param>
		/// <returns>A new instance of <see cref="ProductDataLocation"/>.</returns>
		/// <exception cref="ArgumentException"><paramref name="applicationDataDirectory"/> is <see langword="null"/>, empty, or consists only of white-space characters.</exception>
		public static ProductDataLocation ForApplicationDataDirectory(string applicationDataDirectory)
		{
			// Whitespace is rejected because Path.Combine would otherwise treat it as a relative
			// segment.
			if (string.IsNullOrWhiteSpace(applicationDataDirectory))
			{
				throw new ArgumentException("An application data directory is required.", nameof(applicationDataDirectory));
			}

			return new ProductDataLocation(applicationDataDirectory);
		}

		/// <summary>
		/// Resolves the product folder name based on the package deployment state.
		/// </summary>
		/// <param name="packagedName">The value of the folder when the process runs as part of a packaged application.</param>
		/// <param name="unpackagedName">The value of the folder when the process runs as part of an unpackaged application.</param>
		/// <returns>The value of <paramref name="packagedName"/> or <paramref name="unpackagedName"/>.</returns>
		public static string ResolveProductFolderName(string packagedName, string unpackagedName)
		{
			// Lets packaged and unpackaged installs keep separate data folders under the same
			// local app data root.
			return DeploymentTypeDetector.DeploymentType.IsPackage() ? packagedName : unpackagedName;
		}



		private static string ComposeApplicationDataDirectory(string productFolderName, string testDataFolderName)
		{
			if (string.IsNullOrWhiteSpace(productFolderName))
			{
				throw new ArgumentException("A product folder name is required.", nameof(productFolderName));
			}

			// A null test folder becomes empty, which Path.Combine drops, so production data sits
			// right under the product folder.
			return Path.Combine(MSEnvironment.GetLocalAppDataFolderPath(), productFolderName, testDataFolderName ?? string.Empty);
		}
	}
}
