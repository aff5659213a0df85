using System;

namespace PDF
{
	// The half of FormContentLayout, Page and Document that an image import calls: a new page's
	// content holding an image, the page's crop box, and inserting the laid-out page.
	public partial class FormContentLayout
	{
		/// <summary>A new, empty page content of document, to be laid out and inserted.</summary>
		public static unsafe FormContentLayout Create(Document document)
		{
			CPdfLayoutRoot* layout = null;
			Error.ThrowIfError(Module1.FormContentLayoutCreate(document.PdfDocument(), &layout));
			GC.KeepAlive(document);
			return new FormContentLayout((CPdfFormContentLayout*)layout) { mDocument = document };
		}

		/// <summary>The content's box, in content space: the size of the page it becomes.</summary>
		public unsafe Rect BoundingBox
		{
			set
			{
				Error.ThrowIfError(Module1.FormContentLayoutSetBoundingBox(PdfLayoutElement, (CPdfRect*)&value));
				GC.KeepAlive(this);
			}
		}

		/// <summary>Places the image XObject of that id in the content (as a unit square until transformed).</summary>
		public unsafe ImageLayout AddImage(ObjectId id)
		{
			CPdfImageLayout* image = null;
			Error.ThrowIfError(Module1.FormContentLayoutAddImage(PdfLayoutElement, id.mObject, id.mGeneration, &image));
			GC.KeepAlive(this);
			return new ImageLayout(image);
		}

		public unsafe void Transform(LayoutElement element, Matrix matrix)
		{
			Error.ThrowIfError(Module1.FormContentLayoutTransform(PdfLayoutElement, element.PdfLayoutElement, (CPdfMatrix*)&matrix));
			GC.KeepAlive(element);
			GC.KeepAlive(this);
		}
	}

	public partial class Page
	{
		/// <summary>The page's crop box, in page space.</summary>
		public unsafe Rect CropBox
		{
			get
			{
				Rect rect = default(Rect);
				Error.ThrowIfError(Module1.PageGetCropBox(m_pPage, (CPdfRect*)&rect));
				GC.KeepAlive(this);
				return rect;
			}
		}
	}

	public partial class Document
	{
		/// <summary>
		/// Inserts a page made of the layout at index; with extendEndingPagesRange a page inserted after
		/// the last one joins the last page-label range. PagesInserted follows from the engine.
		/// </summary>
		public unsafe void InsertPage(int index, FormContentLayout layout, bool extendEndingPagesRange)
		{
			Error.ThrowIfError(Module1.DocumentInsertPage(m_pDocument, index, layout.PdfLayoutElement, extendEndingPagesRange));
			GC.KeepAlive(layout);
			GC.KeepAlive(this);
		}
	}
}
