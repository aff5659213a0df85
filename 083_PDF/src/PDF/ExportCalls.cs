using System;
using System.Threading;
using System.Threading.Tasks;

namespace PDF
{
	// The halves of the wrapper's classes that the editor's export to image and split dialogs (092's
	// ExportToImageDialogViewModel and SplitDocumentDialogViewModel) call: each hands its arguments
	// to the engine and turns the engine's error code into an Error.

	public partial class Page
	{
		/// <summary>Draws the page's layers into the bitmap on a pool thread; a cancelled token stops it before it starts.</summary>
		public Task LoadBitmapAsync(Matrix transform, Bitmap bitmap, LoadContentFlags flags, CancellationToken cancellationToken)
		{
			return Task.Run(() => LoadBitmap(transform, bitmap, flags), cancellationToken);
		}
	}

	public partial class Bitmap
	{
		/// <summary>The bitmap's pixels (4 bytes a pixel, BGRA), as the engine drew them.</summary>
		public IntPtr LockPixels()
		{
			return mPtr;
		}
	}

	public partial class Destination
	{
		/// <summary>The destination as the document resolves it (a named one looked up in its names).</summary>
		public unsafe Destination Load(Document document)
		{
			CPdfDestination* destination = null;
			Error.ThrowIfError(Module1.DestinationLoad(m_pDestination, document.PdfDocument(), &destination));
			GC.KeepAlive(document);
			GC.KeepAlive(this);
			return FromNative(destination);
		}
	}
}
