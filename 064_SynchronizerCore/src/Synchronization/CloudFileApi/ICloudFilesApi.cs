using System;

namespace Synchronizer.Core.Synchronization.CloudFileApi
{
	public interface ICloudFilesApi
	{
		/// <summary>
		/// path is the sync root to register with the Cloud Files API.
		/// </summary>
		void Start(string path);
		void Stop();
		
		/// <summary>
		/// Creates an empty placeholder file or directory.
		/// Does nothing if there is already a placeholder at this file path.
		/// Containng directory must exist.
		/// </summary>
		/// <param name="filePath">Absolute path.</param>
		/// <param name="modified">Date modified</param>
		/// <param name="size">Length of the file (if it is a directory, set to 0).</param>
		/// <param name="fileId">
		/// Synchronizer cloud key.
		/// The fileId is an opaque blob that is provided when fetching/reading the file contents. 
		/// Can only identify the file data itself and not its metadata, such as attributes, security, or name.
		/// Even if the metadata changes, you will still have the same fileId and will need a way to return the up to date metadata.
		/// </param>
		void CreatePlaceholder(string filePath, DateTime modified, Int64 size, string fileId, bool isDirectory);
		
		/// <summary>
		/// Convert an existing file into a placeholder file. Cloud Files API will
		/// overwrite data in the file's primary stream.
		/// Containng directory must exist.
		/// </summary>
		/// <param name="filePath">Absolute path.</param>
		/// <param name="fileId">
		/// Synchronizer cloud key.
		/// The fileId is an opaque blob that is provided when fetching/reading the file contents. 
		/// Can only identify the file data itself and not its metadata, such as attributes, security, or name.
		/// Even if the metadata changes, you will still have the same fileId and will need a way to return the up to date metadata.
		/// </param>
		void ConvertToPlaceholder(string filePath, string fileId, bool isDirectory);

		/// <summary>
		/// ChildrenOnly applies the state to descendants but not to the item itself.
		/// </summary>
		void SetPinState(string filePath, bool isDirectory, PinState pinState, PinRecurseMode pinRecurseMode);

		/// <summary>
		/// isDirectory selects how the path is opened.
		/// </summary>
		bool IsPlaceHolderInSync(string filePath, bool isDirectory);

		/// <summary>
		/// Clears the sync status of a placeholder file from the "in sync" state.
		/// Does not work on directories.
		/// </summary>
		/// <param name="filePath">The file path.</param>
		/// <returns>Indicates whether is cleared.</returns>
		bool ClearInSyncMark(string filePath, string fileId,  bool isDirectory);

		/// <summary>
		/// Null when the pin state cannot be read.
		/// </summary>
		PinState? GetPinState(string filePath, bool isDirectory);

		/// <summary>
		/// True when the placeholder has no local content and must be fetched on access.
		/// </summary>
		bool IsDehydratedPlaceholder(string filePath);
	}

	public enum PinState
	{
		/// <summary>
		/// Inherited takes the pin state of the parent directory.
		/// </summary>
		Inherited,
		AlwaysLocal,
		OnlineOnly,
		Unspecified,
		Excluded
	}

	public enum PinRecurseMode
	{
		NoRecurse,
		Recurse,
		ChildrenOnly
	}
}
