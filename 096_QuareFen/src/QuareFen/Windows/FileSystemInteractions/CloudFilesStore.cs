#nullable enable

using System;
using System.IO;
using QuareFen.Core.Contracts.Extensions;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.Cloud.DataStorage;
using MiraLor.Cloud.DataStorage.XmlSerialization;
using MiraLor.FileSystemInteractions.XmlSerialization;

namespace QuareFen.Windows.FileSystemInteractions
{
	/// <summary>
	/// Provides access to the cloud files store on the Windows platform.
	/// </summary>
	public sealed class CloudFilesStore
	{
		private readonly ProductDataLocation location;
		private readonly ILogger logger;

		/// <summary>
		/// Initializes a new instance of the <see cref="CloudFilesStore"/> class.
		/// </summary>
		/// <param name="location">The data location.</param>
		/// <param name="logger">The logger.</param>
		public CloudFilesStore(ProductDataLocation location, ILogger logger)
		{
			this.location = location ?? throw new ArgumentNullException(nameof(location));
			this.logger = logger ?? throw new ArgumentNullException(nameof(logger));
		}



		/// <summary>
		/// Gets the name and path of the cloud file that corresponds to the specified key.
		/// </summary>
		/// <param name="key">The file key.</param>
		/// <param name="cloudFileName">Outputs the name of the cloud file, or, when such a file does not exist, simply <see langword="null"/>.</param>
		/// <param name="cloudFilePath">Outputs the path of the cloud file, or, when such a file does not exist, simply <see langword="null"/>.</param>
		/// <returns><see langword="True"/> if a cloud file with the specified key exists locally; otherwise, <see langword="false"/>.</returns>
		public bool TryGetCloudFile(FileKey key, out string? cloudFileName, out string? cloudFilePath)
		{
			ArgumentNullException.ThrowIfNull(key);

			// Both outputs are null before any failure path, so callers that get false never see
			// partial data.
			cloudFileName = default;
			cloudFilePath = default;

			try
			{
				string cloudFilesPath = location.CloudFilesStorePath;

				// Sharing read, write and delete lets the store be read while another process
				// rewrites or replaces it.
				using (var stream = File.Open(cloudFilesPath, new FileStreamOptions
				{
					Mode = FileMode.Open,
					Access = FileAccess.Read,
					Share = FileShare.ReadWrite | FileShare.Delete
				}))
				{
					foreach (CloudFileData item in CloudFilesJson.Read(stream))
					{
						// Only the first record with a matching key counts. Later duplicates are
						// never looked at.
						if (key.Equals(item.FileKey))
						{
							cloudFileName = item.CloudFileName;
							cloudFilePath = item.CloudFilePath;
							// A matching record with a null or empty name still returns false,
							// though the outputs keep what the record held.
							return !string.IsNullOrEmpty(cloudFileName);
						}
					}
				}
			}
			catch (Exception ex)
			{
				// A missing file or a parse error is logged at debug level and treated as "not
				// found".
				logger.LogDebug($"Cloud files store could not be read: {ex}");
			}

			return false;
		}
	}
}
