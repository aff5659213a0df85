using System;
using System.IO;
using Synchronizer.FileSystem.Abstractions;

namespace Synchronizer.FileSystem.CoreImplementation
{
	/// <summary>
	/// IFileSystemInfo over a System.IO.FileSystemInfo; values are those of the last Refresh.
	/// </summary>
	public class FileSystemInfoWrapper : IFileSystemInfo
	{
		private readonly FileSystemInfo info;

		public FileSystemInfoWrapper(FileSystemInfo info)
		{
			this.info = info;
		}

		public FileAttributes Attributes { get => info.Attributes; set => info.Attributes = value; }
		public string FullName => info.FullName;
		public bool Exists => info.Exists;
		public string Name => info.Name;
		public DateTime LastWriteTimeUtc { get => info.LastWriteTimeUtc; set => info.LastWriteTimeUtc = value; }
		public DateTime CreationTimeUtc { get => info.CreationTimeUtc; set => info.CreationTimeUtc = value; }
		public void Refresh() => info.Refresh();
	}

	public class FileInfoWrapper : FileSystemInfoWrapper, IFileInfo
	{
		private readonly FileInfo fileInfo;

		public FileInfoWrapper(FileInfo fileInfo) : base(fileInfo)
		{
			this.fileInfo = fileInfo;
		}

		public bool IsReadOnly { get => fileInfo.IsReadOnly; set => fileInfo.IsReadOnly = value; }
		public long Length => fileInfo.Length;
	}

	public class DirectoryInfoWrapper : FileSystemInfoWrapper, IDirectoryInfo
	{
		public DirectoryInfoWrapper(DirectoryInfo directoryInfo) : base(directoryInfo)
		{
		}
	}
}
