namespace Synchronizer.FileSystem
{
	/// <summary>
	/// What the file system reports for an open file or folder: its index node on its volume, which
	/// identify it across renames and moves, and its size.
	/// </summary>
	public class FileInformation
	{
		public FileInformation(ulong indexNode, uint volume, ulong fileSize)
		{
			IndexNode = indexNode;
			Volume = volume;
			FileSize = fileSize;
		}

		public ulong IndexNode { get; }

		public uint Volume { get; }

		public ulong FileSize { get; }
	}
}
