using System;

namespace PDF
{
	// The half of the layout classes that the content editor's single-element editors call: an
	// element's box, its undo history and its root, the transform that maps it onto the page (and
	// a flip or turn of it), an image element's picture, and the removal of an object from the document.
	public partial class LayoutElement
	{
		/// <summary>The element's box in its own space, before its CTM.</summary>
		public unsafe Rect BoundingBox
		{
			get
			{
				Rect rect;
				Error.ThrowIfError(Module1.LayoutElementGetBoundingBox(m_pLayoutElement, (CPdfRect*)&rect));
				GC.KeepAlive(this);
				return rect;
			}
		}

		public unsafe bool CanUndo
		{
			get
			{
				bool result = Module1.LayoutElementCanUndo(m_pLayoutElement, false);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe bool CanRedo
		{
			get
			{
				bool result = Module1.LayoutElementCanUndo(m_pLayoutElement, true);
				GC.KeepAlive(this);
				return result;
			}
		}

		public unsafe void ResetUndoStack()
		{
			Error.ThrowIfError(Module1.LayoutElementResetUndoStack(m_pLayoutElement));
			GC.KeepAlive(this);
		}

		/// <summary>The root of the layout tree that holds the element.</summary>
		public unsafe LayoutRoot Root
		{
			get
			{
				CPdfLayoutRoot* root = null;
				Error.ThrowIfError(Module1.LayoutElementGetRoot(m_pLayoutElement, &root));
				GC.KeepAlive(this);
				return new LayoutRoot(root);
			}
		}
	}

	public partial class LayoutRoot
	{
		/// <summary>The transform that maps element's own space onto the root's (the page's) space.</summary>
		public unsafe Matrix CalcCTM(LayoutElement element)
		{
			Matrix matrix;
			Error.ThrowIfError(Module1.LayoutRootCalcCTM(PdfLayoutRoot, element.PdfLayoutElement, (CPdfMatrix*)&matrix));
			GC.KeepAlive(this);
			GC.KeepAlive(element);
			return matrix;
		}
	}

	public partial class PageLayout
	{
		/// <summary>Applies matrix, in page space, to element (after the transform it already has).</summary>
		public unsafe void Transform(LayoutElement element, Matrix matrix)
		{
			Error.ThrowIfError(Module1.PageLayoutTransform(PdfPageLayout, element.PdfLayoutElement, (CPdfMatrix*)&matrix));
			GC.KeepAlive(element);
			GC.KeepAlive(this);
		}
	}

	public partial class ImageLayout
	{
		/// <summary>The image XObject that the element draws.</summary>
		public unsafe ObjectId Id
		{
			get
			{
				var id = new ObjectId();
				Error.ThrowIfError(Module1.ImageLayoutGetId(PdfImageLayout, &id.mObject, &id.mGeneration));
				GC.KeepAlive(this);
				return id;
			}
		}

		/// <summary>Points the element at the image XObject id.</summary>
		public unsafe void SetImage(ObjectId id)
		{
			Error.ThrowIfError(Module1.ImageLayoutSetImage(PdfImageLayout, id.mObject, id.mGeneration));
			GC.KeepAlive(this);
		}

		/// <summary>The image's pixels (BGRA), or null where they cannot be loaded.</summary>
		public unsafe Bitmap LoadBitmap()
		{
			int width = 0, height = 0;
			if (Module1.ImageLayoutGetSize(PdfImageLayout, &width, &height) < 0 || width <= 0 || height <= 0)
			{
				GC.KeepAlive(this);
				return null;
			}
			var bitmap = new Bitmap(width, height);
			if (Module1.ImageLayoutLoadBitmap(PdfImageLayout, (void*)bitmap.Pixels) < 0)
			{
				bitmap.Dispose();
				bitmap = null;
			}
			GC.KeepAlive(this);
			return bitmap;
		}
	}

	public partial class Document
	{
		/// <summary>The soft mask of the image XObject id; an invalid id where it has none.</summary>
		public unsafe ObjectId GetMaskId(ObjectId id)
		{
			var mask = new ObjectId();
			Error.ThrowIfError(Module1.DocumentGetMaskId(m_pDocument, id.mObject, id.mGeneration, &mask.mObject, &mask.mGeneration));
			GC.KeepAlive(this);
			return mask;
		}

		public unsafe void RemoveObject(ObjectId id)
		{
			Error.ThrowIfError(Module1.DocumentRemoveObject(m_pDocument, id.mObject, id.mGeneration));
			GC.KeepAlive(this);
		}
	}
}
