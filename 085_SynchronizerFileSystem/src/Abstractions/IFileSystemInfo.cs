/*
 * Abstracts file system entries: IFileSystemInfo holds attributes, names, existence, UTC times and
 * Refresh, and IFileInfo adds the read-only flag and length.
 */
using System;
using System.IO;

namespace Synchronizer.FileSystem.Abstractions
{
	public interface IFileInfo : IFileSystemInfo
	{
		bool IsReadOnly { get; set; }
		long Length { get; }
	}

	public interface IFileSystemInfo
    {
        FileAttributes Attributes { get; set; }
        string FullName { get; }
        bool Exists { get; }
        string Name { get; }
        DateTime LastWriteTimeUtc { get; set; }
        DateTime CreationTimeUtc { get; set; }
        void Refresh();
    }
}
