namespace Synchronizer.FileSystem.Abstractions
{
	/// <summary>
	/// Abstraction over System.IO.DirectoryInfo.
	/// </summary>
	public interface IDirectoryInfo : IFileSystemInfo
	{
	}
}
