/*
 * Keeps a persistent index that maps a FileKey to its cloud file data (downloaded local path,
 * cloud name and cloud path) in the file named by CloudFiles_v2. Each public call opens that file
 * afresh through FindLocked or ModifyLocked, loads a CloudFilesManager from it and runs a lambda
 * on it. A modification is written back to the same stream only when its lambda returns true, and
 * nothing is cached between calls. Removing an entry also deletes its downloaded file, and only
 * logs a failure to do so. Clear deletes the whole cloud data directory.
 */
using System;
using System.IO;
using QuareFen.Logging;
using MiraLor.Exceptions;
using MiraLor.FileSystemInteractions.XmlSerialization;
using MiraLor.Utils;
using MiraLor.Cloud.DataStorage.Loading;
using MiraLor.Cloud.DataStorage.Saving;
using MiraLor.Cloud.DataStorage.XmlSerialization;
using static MiraLor.PathConstants;

namespace MiraLor.Cloud.DataStorage
{
	internal class CloudDataManager : ICloudDataManager
	{
		public string GenerateFileName(string withExtension)
		{
			// Example: ".docx" gives a name such as "<guid>.docx", so withExtension has to include
			// its dot; a new GUID per call makes clashing names practically impossible.
			string fileName = Guid.NewGuid() + withExtension;
			return Path.Combine(CloudFilesDirectory, fileName);
		}

		public void Add(FileKey key, string downloadedFilePath, string cloudFileName, string cloudFilePath)
		{
			ModifyLocked(cloudFilesManager => 
			{
				var cloudFileData = new CloudFileData(key, downloadedFilePath, cloudFileName, cloudFilePath);
				cloudFilesManager.Add(key, cloudFileData);
				return true;
			});
		}

		public void RemoveAndAdd(FileKey key, string downloadedFilePath, string cloudFileName, string cloudFilePath)
		{
			ModifyLocked(cloudFilesManager => 
			{
				// Drops any existing entry for the key and deletes its downloaded file first; the
				// lambda returns true, so the index is saved even when there was no old entry.
				RemoveCore(key, cloudFilesManager);
				var cloudFileData = new CloudFileData(key, downloadedFilePath, cloudFileName, cloudFilePath);
				cloudFilesManager.Add(key, cloudFileData);
				return true;
			});
		}

		public string GetDownloadedFilePath(FileKey key)
		{
			return FindLocked(cloudFilesManager =>
			{
				if (cloudFilesManager.TryGetCloudFileData(key, out CloudFileData cloudFileData))
				{
					return cloudFileData.DownloadedFilePath;
				}
				// A missing key yields null, as in the two getters below.
				return null;
			});
		}

		public string GetCloudFileName(FileKey key)
		{
			return FindLocked(cloudFilesManager =>
			{
				if (cloudFilesManager.TryGetCloudFileData(key, out CloudFileData cloudFileData))
				{
					return cloudFileData.CloudFileName;
				}
				return null;
			});
		}

		public string GetCloudFilePath(FileKey key)
		{
			return FindLocked(cloudFilesManager =>
			{
				if (cloudFilesManager.TryGetCloudFileData(key, out CloudFileData cloudFileData))
				{
					return cloudFileData.CloudFilePath;
				}
				return null;
			});
		}

		public void Remove(FileKey key)
		{
			ModifyLocked(cloudFilesManager => RemoveCore(key, cloudFilesManager));
		}

		public void ReplaceKey(FileKey oldKey, FileKey newKey)
		{
			ModifyLocked(cloudFilesManager => 
			{
				// When oldKey is absent, returning false leaves the index file unwritten.
				if (cloudFilesManager.TryGetCloudFileData(oldKey, out CloudFileData fileData))
				{
					// The entry is removed under its old key before FileKey changes and is then
					// re-added under newKey; unlike RemoveCore, this keeps the downloaded file.
					cloudFilesManager.Remove(oldKey);
					fileData.FileKey = newKey;
					cloudFilesManager.Add(newKey, fileData);
					return true;
				}
				return false;
			});
		}

		public void ReplaceKey(FileKey oldKey, FileKey newKey, string newFileName, string newFilePath)
		{
			ModifyLocked(cloudFilesManager => 
			{
				if (cloudFilesManager.TryGetCloudFileData(oldKey, out CloudFileData fileData))
				{
					cloudFilesManager.Remove(oldKey);
					fileData.FileKey = newKey;
					fileData.CloudFileName = newFileName;
					fileData.CloudFilePath = newFilePath;
					cloudFilesManager.Add(newKey, fileData);
					return true;
				}
				return false;
			});
		}

		public bool ContainKey(FileKey key)
		{
			return FindLocked(cloudFilesManager => cloudFilesManager.Contains(key));
		}

		public void Clear()
		{
			try
			{
				// The recursive delete removes everything inside CloudDataDirectory; any exception
				// is logged and swallowed, and the next index access recreates the directories
				// through InitializeDataStore.
				Directory.Delete(CloudDataDirectory, true);
			}
			catch (Exception e)
			{
				Log.WriteError(nameof(CloudDataManager), e.ToString());
			}
		}

		#region Private methods

		/// <summary>
		/// Runs before every read or write, so the directories exist even after Clear; the returned
		/// value is the path of the index file to open.
		/// </summary>
		private string InitializeDataStore()
		{
			Directory.CreateDirectory(ApplicationDataDirectory);
			Directory.CreateDirectory(CloudDataDirectory);
			Directory.CreateDirectory(CloudFilesDirectory);
			return CloudFiles_v2;
		}

		private void DeleteFileSafely(string downloadedFileName)
		{
			try
			{
				File.Delete(downloadedFileName);
			}
			catch (Exception e)
			{
				Log.WriteError(nameof(CloudDataManager), string.Format("Cloud data storage cannot delete the file: {0}", e.ToString()));
			}
		}

		private T FindLocked<T>(Func<CloudFilesManager, T> func)
		{
			// The stream stays open until the lambda has produced its result, so the lookup runs
			// while the index file is held open.
			using var cloudFilesStream = StreamHelper.WaitForReadStream(InitializeDataStore(), 50);
			var cloudFilesManager = Load(new CloudFilesLoader(cloudFilesStream));
			return func.Invoke(cloudFilesManager);
		}

		private void ModifyLocked(Func<CloudFilesManager, bool> modify)
		{
			// A read-write stream lets the same handle serve both the load and the save; it is
			// disposed only after any save finishes.
			using var cloudFilesStream = StreamHelper.WaitForReadWriteStream(InitializeDataStore(), 50);
			var cloudFilesManager = Load(new CloudFilesLoader(cloudFilesStream));
			// A false result, for example from Remove or ReplaceKey on an absent key, skips
			// writing.
			if (modify.Invoke(cloudFilesManager))
			{
				var saver = new CloudFilesSaver(cloudFilesStream);
				cloudFilesManager.Save(saver);
			}
		}

		private static CloudFilesManager Load(CloudFilesLoader loader)
		{
			var cloudFilesManager = new CloudFilesManager();
			try
			{
				cloudFilesManager.Load(loader);
			}
			catch (System.Runtime.Serialization.SerializationException exception)
			{
				// Only serialization errors are wrapped in OpenFilesManagerException; other
				// exceptions propagate unchanged.
				throw new OpenFilesManagerException("Cloud files manager cannot be loaded!", exception);
			}
			return cloudFilesManager;
		}

		private bool RemoveCore(FileKey key, CloudFilesManager cloudFilesManager)
		{
			if (cloudFilesManager.TryGetCloudFileData(key, out CloudFileData cloudFileData))
			{
				// The entry is removed from the index before its file is deleted; if the delete
				// fails it is only logged, so the index can lose the entry while the file stays on
				// disk.
				cloudFilesManager.Remove(key);
				string fileName = cloudFileData.DownloadedFilePath;
				DeleteFileSafely(fileName);
				return true;
			}
			return false;
		}

		#endregion
	}
}
