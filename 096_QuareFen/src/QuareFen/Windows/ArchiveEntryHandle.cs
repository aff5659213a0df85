using System;
using System.IO;
using System.IO.Compression;

namespace QuareFen.Windows
{
	// we need to wrap the Entry to avoid disposing object while reading the content
	public sealed class ArchiveEntryHandle : IDisposable
	{
		private readonly ZipArchive _archive;
		public Stream Content { get; }
		public long Length { get; }

		/// <summary>
		/// The handle owns both the entry stream and its archive, and disposing it closes the
		/// stream first, then the archive.
		/// </summary>
		internal ArchiveEntryHandle(ZipArchive archive, ZipArchiveEntry entry)
		{
			_archive = archive;
			Content = entry.Open();   // do not dispose here
			Length = entry.Length;
		}

		public void Dispose()
		{
			// The finally makes sure the archive is disposed even if closing the stream throws.
			try { Content.Dispose(); }
			finally { _archive.Dispose(); }
		}
	}
}
