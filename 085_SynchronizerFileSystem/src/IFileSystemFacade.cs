/*
 * Declares one interface for the synchronizer's file and directory work: existence checks,
 * creation, moves, copies, deletes, attribute and space queries, locks, path helpers, enumeration
 * and shell notifications. Most path parameters and results carry JetBrains NotNull annotations,
 * so callers pass and get non-null values by contract; GetFileName, the enumeration inputs,
 * EnumerateFiles and UpdateShellItem carry none. File metadata comes back either as the
 * abstraction types or as FileInformation, built from an existing info object or from a path.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using JetBrains.Annotations;
using Synchronizer.FileSystem.Abstractions;

namespace Synchronizer.FileSystem
{
	public interface IFileSystemFacade
	{
		bool DirectoryExists([NotNull] string path);
		bool FileExists([NotNull] string path);
		bool FileOrDirectoryExists([NotNull] string path);

		[NotNull]
		IDirectoryInfo CreateDirectory([NotNull] string path);

		void MoveFile([NotNull] string fromPath, [NotNull] string toPath);

		void MoveDirectory([NotNull] string fromPath, [NotNull] string toPath);

		[NotNull]
		IFileInfo GetFileInfo([NotNull] string path);

		[NotNull]
		IDirectoryInfo GetDirectoryInfo([NotNull] string path);

		[NotNull]
		IFileSystemInfo GetFileSystemInfo([NotNull] string path);

		[NotNull]
		FileInformation GetFileInformationByFileInfo([NotNull] IFileSystemInfo fileInfo);

		/// <summary>
		/// Takes isDirectory from the caller, since a bare path does not say which kind of entry it
		/// names.
		/// </summary>
		[NotNull]
		FileInformation GetFileInformationByPath([NotNull] string path, bool isDirectory);

		void DeleteFile([NotNull] string path);

		void DeleteDirectoryRecursive([NotNull] string path);

		void MoveToRecycleBinOrDelete([NotNull] string path);

		void CopyFile([NotNull] string fromPath, [NotNull] string toPath);

		/// <summary>
		/// Takes the overwrite choice explicitly, where the two-argument overload leaves it to the
		/// implementation.
		/// </summary>
		void CopyFile([NotNull] string fromPath, [NotNull] string toPath, bool overwrite);

		/// <summary>
		/// The asynchronous copy also takes a cancellation token and yields a FileTimes result
		/// instead of returning nothing.
		/// </summary>
		Task<FileTimes> CopyFileAsync([NotNull] string fromPath, [NotNull] string toPath, bool overwrite, CancellationToken ct);

		bool HasEnoughSpace([NotNull] string driveName, long size);

		[NotNull]
		string GetPathRoot([NotNull] string path);

		bool IsFileTouched([NotNull] string path, DateTime expectedLastWriteTimeUtc, long expectedLength);

		void CleanDirectory([NotNull] string path);

		void AppendFileAttributes([NotNull] string path, FileAttributes attributes);

		bool IsDirectoryEmpty([NotNull] string path, [NotNull] IEnumerable<string> ignoredNames);

		bool IsFileLocked([NotNull] string path, bool onlyReadAccess);

		bool IsDirectoryLocked([NotNull] string path);

		long GetAvailableFreeSpace([NotNull] string driveName);

		[NotNull]
		string GetFullPath([NotNull] IFileSystemInfo fileSystemInfo);

		[NotNull]
		string GetFullPath([NotNull] string path);

		/// <summary>
		/// Returns a SafeHandle, so the caller owns the handle and must dispose it.
		/// </summary>
		[NotNull]
		SafeHandle PreventDirectoryDelete([NotNull] string path);

		string GetFileName(string path);

		[NotNull]
		[ItemNotNull]
		IEnumerable<string> EnumerateFileSystemEntries(string searchPath, string searchPattern, Func<string, bool> ignoreFilter);

		[NotNull]
		[ItemNotNull]
		IEnumerable<DirectoryData> EnumerateDirectoriesData(string searchPath, string searchPattern, Func<string, bool> ignoreFilter);

		/// <summary>
		/// The files directly in the folder whose names match the pattern, read as they are enumerated.
		/// </summary>
		IEnumerable<string> EnumerateFiles(string path, string searchPattern);

		/// <summary>
		/// Tells the shell that the item changed, so that Explorer redraws it (its sync state overlay).
		/// </summary>
		void UpdateShellItem(string path);
	}
}
