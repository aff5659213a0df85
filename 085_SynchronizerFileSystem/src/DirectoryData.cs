using System.Collections.Generic;

namespace Synchronizer.FileSystem
{
	/// <summary>
	/// A folder and the full paths of the files directly inside it.
	/// </summary>
	public class DirectoryData
	{
		public DirectoryData(string path, List<string> filePaths)
		{
			Path = path;
			FilePaths = filePaths;
		}

		public string Path { get; }

		public List<string> FilePaths { get; }
	}
}
