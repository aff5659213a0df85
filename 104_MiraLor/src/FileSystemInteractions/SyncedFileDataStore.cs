using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Threading.Tasks;
using System.Windows;
using QuareFen.Logging;
using Polly;
using Polly.Contrib.WaitAndRetry;
using Polly.Retry;

namespace MiraLor.FileSystemInteractions
{
	internal class SyncedFileDataStore<T>
		where T : IUpgradeableData, new()
	{
		private readonly string _pathToFile;
		private readonly FileSystemWatcher _fileWathcer;

		private System.Windows.Threading.DispatcherOperation _lastLoadDispatched;

		public event DataChangedDelegate<T> DataChanged;

		public SyncedFileDataStore(string pathToFile)
		{
			_pathToFile = pathToFile;

			var dir = Path.GetDirectoryName(pathToFile);
			var filename = Path.GetFileName(pathToFile);

			if (!File.Exists(pathToFile))
			{
				// create the file, if it doesn't exist
				Directory.CreateDirectory(dir);
				try
				{
					File.Create(pathToFile).Dispose();
				}
				catch
				{
					// another instance may have had the file opened already
					if (!File.Exists(pathToFile))
					{
						throw;
					}
				}
			}

			_fileWathcer = new FileSystemWatcher(dir, filename);
			_fileWathcer.NotifyFilter = NotifyFilters.LastWrite;
			_fileWathcer.Changed += File_Changed;
			_fileWathcer.EnableRaisingEvents = true;
		}

		/// <summary>
		/// Loads the current data synchronously. Also loads data when the file on disk is changed.
		/// </summary>
		public T LoadData()
		{
			if (!File.Exists(_pathToFile))
			{
				return new T();
			}

			var data = ReadData();

			if (data != null)
			{
				DataChanged?.Invoke(data);
			}

			return data != null ? data : new T();
		}

		/// <summary>
		/// Loads the current data asynchronously. Also loads data when the file on disk is changed.
		/// </summary>
		public async Task<T> LoadDataAsync()
		{
			if (!File.Exists(_pathToFile))
			{
				return new T();
			}

			var data = await Task.Run(() => ReadData());
			if (data != null)
			{
				DataChanged?.Invoke(data);
			}
			return data != null ? data : new T();
		}

		public async Task UpdateDataAsync(Func<T, bool> updater)
		{
			_fileWathcer.EnableRaisingEvents = false;
			try
			{
				await Task.Run(() =>
				{
					using (var f = WaitForFile(FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None))
					{
						var formatter = new BinaryFormatter();
						var data = default(T);
						try
						{
							var deserialized = formatter.Deserialize(f);
							if (deserialized is T tData)
							{
								data = tData;
							}
							else
							{
								data = new T();
								data.UpgradeFrom(deserialized);
							}
						}
						catch (Exception e)
						{
							Log.WriteError(nameof(SyncedFileDataStore<T>), $"Failed to load data {e}");
							data = new T();
						}

						if (updater.Invoke(data))
						{
							f.Seek(0, SeekOrigin.Begin);
							f.SetLength(0);
							formatter.Serialize(f, data);
						}
					}
				}).ConfigureAwait(false);
			}
			finally
			{
				_fileWathcer.EnableRaisingEvents = true;
			}
		}

		private void File_Changed(object sender, FileSystemEventArgs e)
		{
			// cancel the previous dispatch, if it hasn't executed yet
			// we don't need to do all updates if multiple updates are performed by the sync service one after another.
			_lastLoadDispatched?.Abort();

			// double check that we are not in tests
			if (Application.Current != null)
			{
				_lastLoadDispatched = Application.Current.Dispatcher.BeginInvoke(
					System.Windows.Threading.DispatcherPriority.Background,
					new Action(async () => await LoadDataAsync()));
			}
		}

		private T ReadData()
		{
			using var f = WaitForFile(FileMode.Open, FileAccess.Read, FileShare.Read);
			if (f.Length == 0)
			{
				return default;
			}
			
			var formatter = new BinaryFormatter();
			var data = formatter.Deserialize(f);

			if (data is T tData)
			{
				return tData;
			}

			var newData = new T();
			newData.UpgradeFrom(data);
			return newData;
		}

		private FileStream WaitForFile(FileMode mode, FileAccess access, FileShare share)
		{
			var delay = Backoff.AwsDecorrelatedJitterBackoff(
				minDelay: TimeSpan.FromMilliseconds(50),
				maxDelay: TimeSpan.FromMilliseconds(300),
				retryCount: 50);

			RetryPolicy policy = Policy
				.Handle<IOException>()
				.WaitAndRetry(delay);

			var result = policy.Execute(() =>
			{
				return File.Open(_pathToFile, mode, access, share);
			});

			return result;
		}
	}
}
