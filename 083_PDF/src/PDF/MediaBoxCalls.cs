using System;

namespace PDF
{
	// The halves of the wrapper's classes that the set-page-size dialog (092's
	// SetPageSizeDialogViewModel) calls: each hands its arguments to the engine and turns the
	// engine's error code into an Error.

	public partial class Page
	{
		/// <summary>The page's media box, in page space.</summary>
		public unsafe Rect MediaBox
		{
			get
			{
				Rect rect = default(Rect);
				Error.ThrowIfError(Module1.PageGetMediaBox(m_pPage, (CPdfRect*)&rect));
				GC.KeepAlive(this);
				return rect;
			}
		}

		/// <summary>The media box's width, unrotated.</summary>
		public double MediaWidth => MediaBox.Width;

		/// <summary>The media box's height, unrotated.</summary>
		public double MediaHeight => MediaBox.Height;

		public unsafe void SetMediaBox(Rect rect)
		{
			Error.ThrowIfError(Module1.PageSetMediaBox(m_pPage, (CPdfRect*)&rect));
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The transform of the page's content inside contentRect (user space) onto a width x height
		/// rectangle whose top-left corner is at (x, y), in the page's rotation (the dialog's preview
		/// of a new media box).
		/// </summary>
		public unsafe Matrix MakeTransformMappingContentToRect(Rect contentRect, double x, double y, double width, double height)
		{
			Matrix matrix = default(Matrix);
			Module1.PageMakeTransformMappingRectToRect(m_pPage, (CPdfRect*)&contentRect, x, y, width, height, (CPdfMatrix*)&matrix);
			GC.KeepAlive(this);
			return matrix;
		}
	}

	public partial class Bitmap
	{
		/// <summary>Ends a LockPixels: the pixels stay the bitmap's own, so nothing is handed back.</summary>
		public void ReleasePixels()
		{
		}
	}

	public partial class PageLayout
	{
		/// <summary>Applies the transform to every element of the page's content.</summary>
		public unsafe void TransformContent(Matrix matrix)
		{
			Error.ThrowIfError(Module1.PageLayoutTransformContent(PdfPageLayout, (CPdfMatrix*)&matrix));
			GC.KeepAlive(this);
		}

		/// <summary>Writes the layout's changes back into the page's content stream.</summary>
		public unsafe void UpdatePageContents()
		{
			Error.ThrowIfError(Module1.PageLayoutUpdatePageContents(PdfPageLayout));
			GC.KeepAlive(this);
		}
	}
}
