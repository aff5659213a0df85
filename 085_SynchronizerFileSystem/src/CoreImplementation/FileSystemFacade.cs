using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Win32.SafeHandles;
using NativeWrappers.Kernel.Flags;
using Synchronizer.FileSystem.Abstractions;
using Synchronizer.FileSystem.Exceptions;

namespace Synchronizer.FileSystem.CoreImplementation
{
	/// <summary>
	/// IFileSystemFacade on System.IO; a write that fails for lack of disk space throws
	/// NotEnoughDiskSpaceException.
	/// </summary>
	public class FileSystemFacade : IFileSystemFacade
	{
		private const int ErrorHandleDiskFull = 39;
		private const int ErrorDiskFull = 112;
		private const uint FileReadAttributes = 0x80;
		private const uint OpenExisting = 3;
		private const uint FileFlagBackupSemantics = 0x02000000;
		private const int ShellChangeUpdateItem = 0x2000;
		private const uint ShellChangePathW = 0x0005;

		public bool DirectoryExists(string path) => Directory.Exists(path);

		public bool FileExists(string path) => File.Exists(path);

		public bool FileOrDirectoryExists(string path) => File.Exists(path) || Directory.Exists(path);

		public IDirectoryInfo CreateDirectory(string path) => new DirectoryInfoWrapper(MapDiskFull(() => Directory.CreateDirectory(path)));

		public void MoveFile(string fromPath, string toPath) => MapDiskFull(() => File.Move(fromPath, toPath));

		public void MoveDirectory(string fromPath, string toPath) => MapDiskFull(() => Directory.Move(fromPath, toPath));

		public IFileInfo GetFileInfo(string path) => new FileInfoWrapper(new FileInfo(path));

		public IDirectoryInfo GetDirectoryInfo(string path) => new DirectoryInfoWrapper(new DirectoryInfo(path));

		public IFileSystemInfo GetFileSystemInfo(string path) =>
			Directory.Exists(path) ? GetDirectoryInfo(path) : GetFileInfo(path);

		public FileInformation GetFileInformationByFileInfo(IFileSystemInfo fileInfo) =>
			GetFileInformationByPath(fileInfo.FullName, fileInfo is IDirectoryInfo);

		/// <summary>
		/// Reads the index node, volume and size from an open handle; a folder is opened with
		/// backup semantics, as Windows requires for folder handles.
		/// </summary>
		public FileInformation GetFileInformationByPath(string path, bool isDirectory)
		{
			using (SafeFileHandle handle = OpenHandle(path, FileReadAttributes, ShareModeFlags.FILE_SHARE_READ | ShareModeFlags.FILE_SHARE_WRITE | ShareModeFlags.FILE_SHARE_DELETE, isDirectory))
			{
				if (!GetFileInformationByHandle(handle, out ByHandleFileInformation info))
				{
					throw new Win32Exception(Marshal.GetLastWin32Error());
				}

				return new FileInformation(
					((ulong)info.FileIndexHigh << 32) | info.FileIndexLow,
					info.VolumeSerialNumber,
					((ulong)info.FileSizeHigh << 32) | info.FileSizeLow);
			}
		}

		public void DeleteFile(string path) => File.Delete(path);

		public void DeleteDirectoryRecursive(string path) => Directory.Delete(path, true);

		/// <summary>
		/// Windows sends the item to the recycle bin; elsewhere it is deleted.
		/// </summary>
		public void MoveToRecycleBinOrDelete(string path)
		{
			bool isDirectory = Directory.Exists(path);
			if (Environment.OSVersion.Platform == PlatformID.Win32NT)
			{
				var recycle = Microsoft.VisualBasic.FileIO.RecycleOption.SendToRecycleBin;
				var ui = Microsoft.VisualBasic.FileIO.UIOption.OnlyErrorDialogs;
				if (isDirectory)
				{
					Microsoft.VisualBasic.FileIO.FileSystem.DeleteDirectory(path, ui, recycle);
				}
				else
				{
					Microsoft.VisualBasic.FileIO.FileSystem.DeleteFile(path, ui, recycle);
				}
			}
			else if (isDirectory)
			{
				DeleteDirectoryRecursive(path);
			}
			else
			{
				DeleteFile(path);
			}
		}

		public void CopyFile(string fromPath, string toPath) => CopyFile(fromPath, toPath, false);

		public void CopyFile(string fromPath, string toPath, bool overwrite) => MapDiskFull(() => File.Copy(fromPath, toPath, overwrite));

		/// <summary>
		/// Copies the content and the source's times, and returns the times that the copy has.
		/// </summary>
		public async Task<FileTimes> CopyFileAsync(string fromPath, string toPath, bool overwrite, CancellationToken ct)
		{
			try
			{
				using (var source = new FileStream(fromPath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 81920, true))
				using (var target = new FileStream(toPath, overwrite ? FileMode.Create : FileMode.CreateNew, FileAccess.Write, FileShare.None, 81920, true))
				{
					await source.CopyToAsync(target, 81920, ct).ConfigureAwait(false);
				}
			}
			catch (IOException e) when (IsDiskFull(e))
			{
				throw new NotEnoughDiskSpaceException(e.Message, e);
			}

			var sourceInfo = new FileInfo(fromPath);
			var copy = new FileInfo(toPath)
			{
				CreationTimeUtc = sourceInfo.CreationTimeUtc,
				LastWriteTimeUtc = sourceInfo.LastWriteTimeUtc
			};
			copy.Refresh();
			return new FileTimes(copy.CreationTimeUtc, copy.LastWriteTimeUtc);
		}

		public bool HasEnoughSpace(string driveName, long size) => GetAvailableFreeSpace(driveName) >= size;

		public string GetPathRoot(string path) => Path.GetPathRoot(path);

		public bool IsFileTouched(string path, DateTime expectedLastWriteTimeUtc, long expectedLength)
		{
			var fileInfo = new FileInfo(path);
			return fileInfo.LastWriteTimeUtc != expectedLastWriteTimeUtc || fileInfo.Length != expectedLength;
		}

		/// <summary>
		/// Deletes everything inside the folder and keeps the folder.
		/// </summary>
		public void CleanDirectory(string path)
		{
			var directory = new DirectoryInfo(path);
			foreach (FileInfo file in directory.EnumerateFiles())
			{
				file.Delete();
			}

			foreach (DirectoryInfo subdirectory in directory.EnumerateDirectories())
			{
				subdirectory.Delete(true);
			}
		}

		public void AppendFileAttributes(string path, FileAttributes attributes) =>
			File.SetAttributes(path, File.GetAttributes(path) | attributes);

		public bool IsDirectoryEmpty(string path, IEnumerable<string> ignoredNames)
		{
			var ignored = new HashSet<string>(ignoredNames, StringComparer.OrdinalIgnoreCase);
			return !Directory.EnumerateFileSystemEntries(path).Any(entry => !ignored.Contains(Path.GetFileName(entry)));
		}

		/// <summary>
		/// A file is locked when another holder keeps it from being opened for the access asked.
		/// </summary>
		public bool IsFileLocked(string path, bool onlyReadAccess)
		{
			try
			{
				using (new FileStream(path, FileMode.Open, onlyReadAccess ? FileAccess.Read : FileAccess.ReadWrite, onlyReadAccess ? FileShare.ReadWrite : FileShare.None))
				{
					return false;
				}
			}
			catch (FileNotFoundException)
			{
				return false;
			}
			catch (IOException)
			{
				return true;
			}
		}

		/// <summary>
		/// A folder is locked when any file below it is.
		/// </summary>
		public bool IsDirectoryLocked(string path) =>
			Directory.EnumerateFiles(path, "*", SearchOption.AllDirectories).Any(file => IsFileLocked(file, false));

		public long GetAvailableFreeSpace(string driveName) => new DriveInfo(driveName).AvailableFreeSpace;

		public string GetFullPath(IFileSystemInfo fileSystemInfo) => fileSystemInfo.FullName;

		public string GetFullPath(string path) => Path.GetFullPath(path);

		/// <summary>
		/// Holds the folder open without delete sharing, so it cannot be deleted or moved while the
		/// handle lives.
		/// </summary>
		public SafeHandle PreventDirectoryDelete(string path) =>
			OpenHandle(path, 0, ShareModeFlags.FILE_SHARE_READ | ShareModeFlags.FILE_SHARE_WRITE, true);

		public string GetFileName(string path) => Path.GetFileName(path);

		public IEnumerable<string> EnumerateFiles(string path, string searchPattern) => Directory.EnumerateFiles(path, searchPattern);

		public void UpdateShellItem(string path) => SHChangeNotify(ShellChangeUpdateItem, ShellChangePathW, path, IntPtr.Zero);

		/// <summary>
		/// Every file and folder below searchPath; an entry whose name ignoreFilter accepts is left
		/// out together with its contents.
		/// </summary>
		public IEnumerable<string> EnumerateFileSystemEntries(string searchPath, string searchPattern, Func<string, bool> ignoreFilter)
		{
			foreach (DirectoryData directory in EnumerateDirectoriesData(searchPath, searchPattern, ignoreFilter))
			{
				if (directory.Path != searchPath)
				{
					yield return directory.Path;
				}

				foreach (string filePath in directory.FilePaths)
				{
					yield return filePath;
				}
			}
		}

		/// <summary>
		/// searchPath itself first, then every folder below it that ignoreFilter does not leave out.
		/// </summary>
		public IEnumerable<DirectoryData> EnumerateDirectoriesData(string searchPath, string searchPattern, Func<string, bool> ignoreFilter)
		{
			var pending = new Stack<string>();
			pending.Push(searchPath);
			while (pending.Count > 0)
			{
				string directory = pending.Pop();
				List<string> files = Directory.EnumerateFiles(directory, searchPattern)
					.Where(file => !ignoreFilter(Path.GetFileName(file))).ToList();
				yield return new DirectoryData(directory, files);

				foreach (string subdirectory in Directory.EnumerateDirectories(directory, searchPattern)
					.Where(subdirectory => !ignoreFilter(Path.GetFileName(subdirectory))))
				{
					pending.Push(subdirectory);
				}
			}
		}

		private static bool IsDiskFull(IOException e)
		{
			int code = e.HResult & 0xFFFF;
			return code == ErrorDiskFull || code == ErrorHandleDiskFull;
		}

		private static void MapDiskFull(Action action) => MapDiskFull(() =>
		{
			action();
			return 0;
		});

		private static T MapDiskFull<T>(Func<T> action)
		{
			try
			{
				return action();
			}
			catch (IOException e) when (IsDiskFull(e))
			{
				throw new NotEnoughDiskSpaceException(e.Message, e);
			}
		}

		private static SafeFileHandle OpenHandle(string path, uint access, uint share, bool isDirectory)
		{
			SafeFileHandle handle = CreateFile(path, access, share, IntPtr.Zero, OpenExisting, isDirectory ? FileFlagBackupSemantics : 0, IntPtr.Zero);
			if (handle.IsInvalid)
			{
				throw new Win32Exception(Marshal.GetLastWin32Error());
			}

			return handle;
		}

		[StructLayout(LayoutKind.Sequential)]
		private struct ByHandleFileInformation
		{
			public uint FileAttributes;
			public System.Runtime.InteropServices.ComTypes.FILETIME CreationTime;
			public System.Runtime.InteropServices.ComTypes.FILETIME LastAccessTime;
			public System.Runtime.InteropServices.ComTypes.FILETIME LastWriteTime;
			public uint VolumeSerialNumber;
			public uint FileSizeHigh;
			public uint FileSizeLow;
			public uint NumberOfLinks;
			public uint FileIndexHigh;
			public uint FileIndexLow;
		}

		[DllImport("kernel32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
		private static extern SafeFileHandle CreateFile(string fileName, uint desiredAccess, uint shareMode, IntPtr securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

		[DllImport("shell32.dll", CharSet = CharSet.Unicode)]
		private static extern void SHChangeNotify(int eventId, uint flags, string path, IntPtr unused);

		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern bool GetFileInformationByHandle(SafeFileHandle file, out ByHandleFileInformation fileInformation);
	}
}
