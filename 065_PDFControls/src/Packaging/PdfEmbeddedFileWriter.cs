using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;

namespace PDF.Controls.Packaging
{
	/// <summary>
	/// Adds an embedded file to a document's PDF file.
	/// </summary>
	public class PdfEmbeddedFileWriter
	{
		/// <summary>
		/// Creates a PdfEmbeddedFileWriter.
		/// </summary>
		/// <param name="document">The document in which to add the file.</param>
		public PdfEmbeddedFileWriter(Document document)
		{
			this.Document = document;
		}

		/// <summary>
		/// Gets a Document to apply changes to.
		/// </summary>
		public Document Document { get; protected set; }

		/// <summary>
		/// Gets or sets the location of the file to embed.
		/// </summary>
		public string Path { get; set; }

		/// <summary>
		/// Commits the embedded file to this.Document.
		/// </summary>
		/// <param name="cancellationToken">A cancellation token to allow cancelling.</param>
		/// <param name="progress">A progress monitor, or null for no progress updates.</param>
		/// <returns>The ObjectId for the embedded file.</returns>
		public ObjectId Commit(CancellationToken cancellationToken, IProgress<double> progress = null)
		{
			// Both the dictionary and the file stream are disposed once Add returns or throws.
			using (Dictionary embeddedFile = new Dictionary())
			using (Stream stream = new FileStreamWrapper(this.Path, cancellationToken, progress))
			{
				embeddedFile.SetNameValue("Type", "EmbeddedFile");

				return new Update(this.Document).Add(embeddedFile, stream);
			}
		}

		internal class FileStreamWrapper: Stream
		{
			private FileStream mStream;
			private IProgress<double> mProgress;
			private double mMax;
			private long mReported;
			private CancellationToken mCancelationToken;

			internal FileStreamWrapper(string path, CancellationToken cancellationToken, IProgress<double> progress)
			{
				// The file must already exist, since FileMode.Open does not create it. mMax is
				// taken from the open stream's length, so mStream has to be assigned first.
				mStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				mMax = this.Length;
				mProgress = progress;

				// Report zero up front so the monitor starts from a known value even when the
				// first read does not cross the threshold.
				if (progress != null)
					progress.Report(0.0);

				mCancelationToken = cancellationToken;
			}

			public override bool CanRead => mStream.CanRead;

			public override bool CanSeek => mStream.CanSeek;

			public override bool CanWrite => mStream.CanWrite;

			public override long Length => mStream.Length;

			public override long Position { get => mStream.Position; set => mStream.Position = value; }

			public override void Flush()
			{
				mStream.Flush();
			}

			public override int Read(byte[] buffer, int offset, int count)
			{
				// Cancellation is checked before each read, so a cancelled token stops the commit
				// on the next read with an OperationCanceledException.
				mCancelationToken.ThrowIfCancellationRequested();

				int read = mStream.Read(buffer, offset, count);

				if (mProgress != null)
				{
					long position = mStream.Position;

					// Only report once progress advances by at least 0.1% of the length, so a
					// 10,000,000-byte file gives at most about 1,000 reports. Division is in
					// double because mMax is a double.
					if (((position - mReported) / mMax) >= 0.001)
					{
						mReported = position;
						mProgress.Report(position / mMax);
					}
				}

				return read;
			}

			public override long Seek(long offset, SeekOrigin origin)
			{
				return mStream.Seek(offset, origin);
			}

			public override void SetLength(long value)
			{
				mStream.SetLength(value);
				// Keep the progress denominator in step with the new length.
				mMax = value;
			}

			public override void Write(byte[] buffer, int offset, int count)
			{
				mStream.Write(buffer, offset, count);
			}

			protected override void Dispose(bool disposing)
			{
				if (disposing && mStream != null)
					mStream.Dispose();

				base.Dispose(disposing);
			}
		}
	}
}
