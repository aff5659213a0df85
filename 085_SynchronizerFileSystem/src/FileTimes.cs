using System;

namespace Synchronizer.FileSystem
{
	/// <summary>
	/// Creation and last write times of a file, in UTC.
	/// </summary>
	public class FileTimes
	{
		public FileTimes(DateTime creationTimeUtc, DateTime lastWriteTimeUtc)
		{
			CreationTimeUtc = creationTimeUtc;
			LastWriteTimeUtc = lastWriteTimeUtc;
		}

		public DateTime CreationTimeUtc { get; }

		public DateTime LastWriteTimeUtc { get; }
	}
}
