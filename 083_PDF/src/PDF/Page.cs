using System;
using System.Collections.Generic;

namespace PDF
{
	/// <summary>
	/// A page of a document, over the engine's page.
	/// </summary>
	public partial class Page
	{
		protected unsafe CPdfPage* m_pPage;

		private readonly Document mDocument;

		internal unsafe Page(Document document, CPdfPage* page)
		{
			mDocument = document;
			m_pPage = page;
		}

		internal unsafe CPdfPage* PdfPage()
		{
			return m_pPage;
		}

		/// <summary>Raised when one of the page's annotations changed.</summary>
		public event EventHandler<AnnotationEventArgs> AnnotationChanged;

		/// <summary>Raised when an annotation was added to the page.</summary>
		public event EventHandler<AnnotationEventArgs> AnnotationInserted;

		/// <summary>Raised when an annotation was removed from the page.</summary>
		public event EventHandler<AnnotationEventArgs> AnnotationRemoved;

		/// <summary>Raised when the page's layout (and with it its text) was rebuilt.</summary>
		public event EventHandler<object> LayoutInvalidated;

		public Document Document => mDocument;

		/// <summary>
		/// The reference of the page's object in the document.
		/// </summary>
		public unsafe ObjectId Id
		{
			get
			{
				ObjectId id;
				Error.ThrowIfError(Module1.PageGetId(m_pPage, &id.mObject, &id.mGeneration));
				GC.KeepAlive(this);
				return id;
			}
		}

		/// <summary>
		/// The page's annotations, in the page's order, each wrapped as its own type.
		/// </summary>
		public unsafe IReadOnlyList<Annotation> Annotations
		{
			get
			{
				var annotations = new List<Annotation>();
				uint count = Module1.PageGetAnnotationsCount(m_pPage);
				for (uint i = 0; i < count; i++)
				{
					CPdfAnnotation* annotation = null;
					Error.ThrowIfError(Module1.PageGetAnnotation(m_pPage, i, &annotation));
					annotations.Add(Annotation.FromNative(mDocument, annotation));
				}
				GC.KeepAlive(this);
				return annotations;
			}
		}

		/// <summary>
		/// Adds a new annotation of the type, in the rectangle between the two corners.
		/// </summary>
		public unsafe Annotation AddAnnotation(AnnotationType type, double x1, double y1, double x2, double y2)
		{
			CPdfAnnotation* annotation = null;
			Error.ThrowIfError(Module1.PageAddAnnotation(m_pPage, (CPdfAnnotation.TType)type, x1, y1, x2, y2, &annotation));
			GC.KeepAlive(this);
			return Annotation.FromNative(mDocument, annotation);
		}

		/// <summary>
		/// Removes the annotation from the page; with removePopup its popup goes with it.
		/// </summary>
		public unsafe void RemoveAnnotation(Annotation annotation, bool removePopup)
		{
			Error.ThrowIfError(Module1.PageRemoveAnnotation(m_pPage, annotation.PdfAnnotation(), removePopup));
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Writes the page's pending changes into the document, so that a save takes them.
		/// </summary>
		public unsafe void Serialize()
		{
			Error.ThrowIfError(Module1.PageSerialize(m_pPage));
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Turns the page by the given degrees (a multiple of 90, clockwise) from its current rotation.
		/// </summary>
		public unsafe void Rotate(int degrees)
		{
			Error.ThrowIfError(Module1.PageRotate(m_pPage, degrees));
			GC.KeepAlive(this);
			mSizeChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Whether the engine has read the page's text; until then GetText gives null.
		/// </summary>
		public unsafe bool TextLoaded
		{
			get
			{
				bool result = Module1.PageIsTextLoaded(m_pPage);
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// The page's text, or null while it is not loaded (or the page has none); with
		/// loadIfNeeded the engine starts reading it, and LayoutInvalidated tells when it is there.
		/// </summary>
		public unsafe PageRichText GetText(bool loadIfNeeded = false)
		{
			CPdfPageRichText* text = null;
			Error.ThrowIfError(Module1.PageGetText(m_pPage, loadIfNeeded, &text));
			GC.KeepAlive(this);
			return text != null ? new PageRichText(text) : null;
		}
	}
}
