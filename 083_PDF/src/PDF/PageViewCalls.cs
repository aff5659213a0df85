using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.InteropServices.WindowsRuntime;
using Windows.Foundation;

namespace PDF
{
	// The halves of the wrapper's classes that the page views (065's PagePresentationView,
	// PageViewportV2 and the annotation views) call: each hands its arguments to the engine and
	// turns the engine's error code into an Error.

	/// <summary>
	/// What the engine draws of a page into a bitmap.
	/// </summary>
	[Flags]
	public enum LoadContentFlags
	{
		None = 0,
		Background = 0x01,
		Foreground = 0x02,
		Annotations = 0x04,
		FormFields = 0x08,
		OptionalContents = 0x10,
		AnnotHidden = 0x20,
		AnnotForms = 0x40,
		// The names that 065's PagePreview and 119's PrintPreview give the same layers, and the further ones they ask for.
		Content = Background | Foreground,
		OptionalContent = OptionalContents,
		Fields = FormFields,
		Render = 0x80,
		Edits = 0x100,
		RotatedImages = 0x200,
		Encryption = 0x400,
		// The further layers that 092's export to image asks for.
		Chop = 0x800,
		InheritClip = 0x1000,
		// Every layer of the page, as 092's set-page-size preview asks for it.
		Full = Content | Annotations | FormFields | OptionalContents,
	}

	public partial class SoundAnnotation : MarkupAnnotation
	{
		public unsafe SoundAnnotation(Document document, CPdfAnnotation* annotation)
			: base(document, annotation)
		{
		}
	}

	public partial class Page
	{
		/// <summary>Raised by the engine when the page's content changed.</summary>
		public event EventHandler<PageContentChangedEventArgs> ContentChanged;

		private EventHandler<object> mSizeChanged;

		/// <summary>
		/// Raised by the engine when the page's size or rotation changed (Rotate); the rotation of
		/// the document's view (Document.Rotation) turns every page.
		/// </summary>
		public event EventHandler<object> SizeChanged
		{
			add
			{
				if (mSizeChanged == null)
					Document.RotationChanged += OnDocumentRotationChanged;
				mSizeChanged += value;
			}
			remove
			{
				mSizeChanged -= value;
				if (mSizeChanged == null)
					Document.RotationChanged -= OnDocumentRotationChanged;
			}
		}

		private void OnDocumentRotationChanged(object sender, EventArgs e) => mSizeChanged?.Invoke(this, e);

		/// <summary>Raised by the engine when a layer of the page was shown or hidden.</summary>
		public event EventHandler<object> OptionalContentVisibilityChanged;

		/// <summary>Whether the page has content drawn above its annotations (an edited element).</summary>
		public unsafe bool DrawForegroundContents
		{
			get
			{
				bool result = Module1.PageGetDrawForegroundContents(m_pPage);
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// The transform of the page's content (user space) onto a width x height rectangle whose
		/// top-left corner is at (x, y), in the page's rotation.
		/// </summary>
		public unsafe Matrix MakeTransformMappingContentToRect(double x, double y, double width, double height)
		{
			Matrix matrix = default(Matrix);
			Module1.PageMakeTransformMappingContentToRect(m_pPage, x, y, width, height, (CPdfMatrix*)&matrix);
			GC.KeepAlive(this);
			return matrix;
		}

		public unsafe Rect AnnotationRect(Annotation annotation)
		{
			Rect rect = default(Rect);
			Error.ThrowIfError(Module1.PageGetAnnotationRect(m_pPage, annotation.PdfAnnotation(), (CPdfRect*)&rect));
			GC.KeepAlive(annotation);
			GC.KeepAlive(this);
			return rect;
		}

		public unsafe void SetAnnotationRect(Annotation annotation, Rect rect)
		{
			Error.ThrowIfError(Module1.PageSetAnnotationRect(m_pPage, annotation.PdfAnnotation(), (CPdfRect*)&rect));
			GC.KeepAlive(annotation);
			GC.KeepAlive(this);
		}

		/// <summary>The topmost annotation within tolerance of (x, y) in user space; null when none.</summary>
		public unsafe Annotation AnnotationAtPoint(double x, double y, double tolerance)
		{
			CPdfAnnotation* annotation = Module1.PageGetAnnotationAtPoint(m_pPage, x, y, tolerance);
			GC.KeepAlive(this);
			return annotation != null ? Annotation.FromNative(mDocument, annotation) : null;
		}

		/// <summary>The page's annotation whose object the id names; null when the page has none such.</summary>
		public unsafe Annotation AnnotationWithId(ObjectId id)
		{
			CPdfAnnotation* annotation = Module1.PageGetAnnotationWithId(m_pPage, id.mObject, id.mGeneration);
			GC.KeepAlive(this);
			return annotation != null ? Annotation.FromNative(mDocument, annotation) : null;
		}

		/// <summary>The annotation serialized by the engine, as its clipboard format holds it.</summary>
		public unsafe byte[] CopyAnnotation(Annotation annotation)
		{
			byte* data = null;
			int size = 0;
			Error.ThrowIfError(Module1.PageCopyAnnotation(m_pPage, annotation.PdfAnnotation(), &data, &size));
			var buffer = new byte[size];
			if (size > 0)
				Marshal.Copy((IntPtr)data, buffer, 0, size);
			GC.KeepAlive(annotation);
			GC.KeepAlive(this);
			return buffer;
		}

		/// <summary>Adds to the page, with its top left corner at (x, y), the annotation that CopyAnnotation serialized into data.</summary>
		public unsafe Annotation PasteAnnotation(byte[] data, double x, double y)
		{
			CPdfAnnotation* annotation = null;
			fixed (byte* buffer = data)
				Error.ThrowIfError(Module1.PagePasteAnnotation(m_pPage, buffer, data.Length, x, y, &annotation));
			GC.KeepAlive(this);
			return Annotation.FromNative(mDocument, annotation);
		}

		/// <summary>Adds a widget of field to the page, in the rectangle between the two corners.</summary>
		public unsafe WidgetAnnotation AddWidget(FormField field, double x1, double y1, double x2, double y2)
		{
			CPdfAnnotation* annotation = null;
			Error.ThrowIfError(Module1.PageAddWidget(m_pPage, field.PdfFormField(), x1, y1, x2, y2, &annotation));
			GC.KeepAlive(field);
			GC.KeepAlive(this);
			return (WidgetAnnotation)Annotation.FromNative(mDocument, annotation);
		}

		/// <summary>The layout of the page's content, which the content editing and inserted images work on; with
		/// loadIfNeeded the engine starts reading it. Null while it is not read (ContentChanged tells when it is).</summary>
		public unsafe PageLayout GetLayout(bool loadIfNeeded)
		{
			void* layout = null;
			Error.ThrowIfError(Module1.PageGetLayout(m_pPage, loadIfNeeded, &layout));
			GC.KeepAlive(this);
			return layout != null ? new PageLayout((CPdfPageLayout*)layout) : null;
		}

		/// <summary>Draws what flags name of the page into bitmap, through transform.</summary>
		public unsafe void LoadBitmap(Matrix transform, Bitmap bitmap, LoadContentFlags flags)
		{
			Error.ThrowIfError(Module1.PageLoadBitmap(m_pPage, (CPdfMatrix*)&transform, bitmap.PdfBitmap(), (int)flags));
			GC.KeepAlive(bitmap);
			GC.KeepAlive(this);
		}

		public IAsyncAction LoadBitmapAsync(Matrix transform, Bitmap bitmap, LoadContentFlags flags)
		{
			return Task.Run(() => LoadBitmap(transform, bitmap, flags)).AsAsyncAction();
		}
	}

	public partial class Bitmap
	{
		/// <summary>A width x height bitmap of 4 bytes a pixel (BGRA), over a buffer that it owns.</summary>
		public unsafe Bitmap(int width, int height)
		{
			Width = width;
			Height = height;
			if (width > 0 && height > 0)
			{
				mPtr = Marshal.AllocHGlobal(width * height * 4);
				mOwnsBuffer = true;
			}
			m_pBitmap = Module1.CreateBitmap(width, height, (void*)mPtr);
		}

		public int Width { get; }

		public int Height { get; }
	}

	public partial class Annotation
	{
		public unsafe bool IsReadOnly
		{
			get
			{
				bool result = Module1.AnnotationGetReadOnly(m_pAnnotation);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				Error.ThrowIfError(Module1.AnnotationSetReadOnly(m_pAnnotation, value));
				GC.KeepAlive(this);
			}
		}

		/// <summary>Whether the annotation was changed since it was last saved to the page.</summary>
		public unsafe bool IsModified
		{
			get
			{
				bool result = Module1.AnnotationGetModified(m_pAnnotation);
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>The annotation's colour; null when it has none.</summary>
		public unsafe Rgb? Color
		{
			get
			{
				Rgb rgb = default(Rgb);
				bool hasColor = Module1.AnnotationGetColor(m_pAnnotation, &rgb.R, &rgb.G, &rgb.B);
				GC.KeepAlive(this);
				return hasColor ? rgb : (Rgb?)null;
			}
			set
			{
				if (value is Rgb rgb)
					SetColor(rgb.R, rgb.G, rgb.B);
				else
					ClearColor();
			}
		}

		public unsafe double BorderWidth
		{
			get
			{
				double result = Module1.AnnotationGetBorderWidth(m_pAnnotation);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				Error.ThrowIfError(Module1.AnnotationSetBorderWidth(m_pAnnotation, value));
				GC.KeepAlive(this);
			}
		}

		/// <summary>The dashes and gaps of a dashed border, in user space units.</summary>
		public unsafe IReadOnlyList<double> BorderDashPattern
		{
			get
			{
				int count = Module1.AnnotationGetBorderDashCount(m_pAnnotation);
				var pattern = new double[count];
				for (int i = 0; i < count; i++)
					pattern[i] = Module1.AnnotationGetBorderDash(m_pAnnotation, i);
				GC.KeepAlive(this);
				return pattern;
			}
			set
			{
				var pattern = new List<double>(value ?? new double[0]).ToArray();
				fixed (double* p = pattern)
					Error.ThrowIfError(Module1.AnnotationSetBorderDashPattern(m_pAnnotation, p, pattern.Length));
				GC.KeepAlive(this);
			}
		}

		/// <summary>The annotation's page-piece dictionary of the product; null when it has none.</summary>
		public unsafe Dictionary LoadPieceInfo(string productName)
		{
			CPdfDictionary* dictionary = null;
			fixed (char* name = productName)
				Error.ThrowIfError(Module1.AnnotationLoadPieceInfo(m_pAnnotation, name, &dictionary));
			GC.KeepAlive(this);
			return dictionary != null ? new Dictionary(dictionary) : null;
		}
	}

	public partial class MarkupAnnotation
	{
		public unsafe string Subject
		{
			get
			{
				char* subject = Module1.MarkupAnnotationGetSubject(m_pAnnotation);
				string result = subject != null ? new string(subject) : null;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				fixed (char* subject = value)
					Error.ThrowIfError(Module1.MarkupAnnotationSetSubject(m_pAnnotation, subject));
				GC.KeepAlive(this);
			}
		}

		/// <summary>The reference of the annotation's popup; invalid when it has none.</summary>
		public unsafe ObjectId Popup
		{
			get
			{
				ObjectId id = default(ObjectId);
				Module1.MarkupAnnotationGetPopup(m_pAnnotation, &id.mObject, &id.mGeneration);
				GC.KeepAlive(this);
				return id;
			}
		}
	}

	public partial class ShapeAnnotation
	{
		/// <summary>The colour that fills the shape; null when it is not filled.</summary>
		public unsafe Rgb? InteriorColor
		{
			get
			{
				Rgb rgb = default(Rgb);
				bool hasColor = Module1.ShapeAnnotationGetInteriorColor((CPdfShapeAnnotation*)m_pAnnotation, &rgb.R, &rgb.G, &rgb.B);
				GC.KeepAlive(this);
				return hasColor ? rgb : (Rgb?)null;
			}
			set
			{
				if (value is Rgb rgb)
					SetInteriorColor(rgb.R, rgb.G, rgb.B);
				else
					ClearInteriorColor();
			}
		}
	}

	public partial class BasePolylineAnnotation
	{
		/// <summary>The committed vertices, in user space.</summary>
		public unsafe IReadOnlyList<Point> Vertices
		{
			get
			{
				int count = Module1.BasePolylineAnnotationGetVertexCount(GetAnnotation());
				var vertices = new Point[count];
				fixed (Point* p = vertices)
				{
					for (int i = 0; i < count; i++)
						Module1.BasePolylineAnnotationGetVertex(GetAnnotation(), i, (CPdfPoint*)(p + i));
				}
				GC.KeepAlive(this);
				return vertices;
			}
		}

		public unsafe void SetVertex(int index, Point point)
		{
			Error.ThrowIfError(Module1.BasePolylineAnnotationSetVertex(GetAnnotation(), index, (CPdfPoint*)&point));
			GC.KeepAlive(this);
		}

		/// <summary>Places the vertex being drawn, which CommitNextVertex adds.</summary>
		public unsafe void SetNextVertex(Point point)
		{
			Error.ThrowIfError(Module1.BasePolylineAnnotationSetNextVertex(GetAnnotation(), (CPdfPoint*)&point));
			GC.KeepAlive(this);
		}
	}

	public partial class PolygonAnnotation
	{
		public unsafe Point InitialVertex
		{
			get
			{
				Point point = default(Point);
				Module1.BasePolylineAnnotationGetVertex(GetAnnotation(), 0, (CPdfPoint*)&point);
				GC.KeepAlive(this);
				return point;
			}
		}
	}

	public partial class Dictionary
	{
		/// <summary>The dictionary that the entry key holds; null when it holds none.</summary>
		public unsafe Dictionary GetDictionaryValue(string key)
		{
			CPdfDictionary* value = null;
			fixed (char* k = key)
				value = Module1.DictionaryGetDictionaryValue(m_pDictionary, k);
			GC.KeepAlive(this);
			return value != null ? new Dictionary(value) : null;
		}

		/// <summary>The name (without its slash) that the entry key holds; null when it holds none.</summary>
		public unsafe string GetNameValue(string key)
		{
			char* value = null;
			fixed (char* k = key)
				value = Module1.DictionaryGetNameValue(m_pDictionary, k);
			string result = value != null ? new string(value) : null;
			GC.KeepAlive(this);
			return result;
		}
	}

	public partial class FormField
	{
		/// <summary>The wrapper class of the native field's kind; null for none.</summary>
		internal static unsafe FormField FromNative(Document document, CPdfFormField* field)
		{
			if (field == null)
				return null;
			switch (Module1.FormFieldGetKind(field))
			{
				case 1: return new TextFormField(document, (CPdfTextFormField*)field);
				case 2: return new ButtonFormField(document, (CPdfButtonField*)field);
				case 3: return new ChoiceFormField(document, (CPdfChoiceField*)field);
				case 4: return new SignatureFormField(document, (CPdfSignatureFormField*)field);
				default: return new FormField(document, field);
			}
		}
	}

	public partial class Document
	{
		/// <summary>
		/// The icon of the named annotation kind (category "Text", "FileAttachment", "Sound"), in
		/// colour, at most maxWidth x maxHeight; a bitmap without pixels when the engine has none.
		/// </summary>
		public unsafe Bitmap GetAnnotationIcon(string category, string name, Rgb color, int maxWidth, int maxHeight)
		{
			int width = 0, height = 0;
			fixed (char* c = category)
			fixed (char* n = name)
			{
				Module1.DocumentGetAnnotationIconSize(m_pDocument, c, n, maxWidth, maxHeight, &width, &height);
				var bitmap = new Bitmap(width, height);
				if (width > 0 && height > 0)
					Error.ThrowIfError(Module1.DocumentDrawAnnotationIcon(m_pDocument, c, n, color.R, color.G, color.B, bitmap.PdfBitmap()));
				GC.KeepAlive(this);
				return bitmap;
			}
		}

		/// <summary>The names of the icons that the engine holds for the named annotation kind (category).</summary>
		public unsafe IList<string> GetAnnotationIconNames(string category)
		{
			var names = new List<string>();
			fixed (char* c = category)
			{
				int count = Module1.DocumentGetAnnotationIconNamesCount(m_pDocument, c);
				for (int i = 0; i < count; i++)
				{
					char* name = Module1.DocumentGetAnnotationIconName(m_pDocument, c, i);
					if (name != null)
						names.Add(new string(name));
				}
			}
			GC.KeepAlive(this);
			return names;
		}
	}

	public partial class Annotation
	{
		/// <summary>The name of the annotation's icon (its Name entry); null when it has none.</summary>
		protected unsafe string IconName
		{
			get
			{
				char* name = Module1.AnnotationGetIconName(m_pAnnotation);
				string result = name != null ? new string(name) : null;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				fixed (char* name = value)
					Error.ThrowIfError(Module1.AnnotationSetIconName(m_pAnnotation, name));
				GC.KeepAlive(this);
			}
		}
	}

	public partial class TextAnnotation
	{
		public string Name { get => IconName; set => IconName = value; }
	}

	public partial class SoundAnnotation
	{
		public string Name { get => IconName; set => IconName = value; }
	}

	public partial class FileAttachmentAnnotation
	{
		public string Name { get => IconName; set => IconName = value; }
	}

	public partial class Page
	{
		/// <summary>The page's rotation, in degrees clockwise (0, 90, 180 or 270).</summary>
		public unsafe int Rotation
		{
			get
			{
				int result = Module1.PageGetRotation(m_pPage);
				GC.KeepAlive(this);
				return result;
			}
		}
	}

	public partial class Annotation
	{
		/// <summary>Makes the form XObject id the annotation's normal appearance.</summary>
		public unsafe void SetAppearanceStream(ObjectId id)
		{
			Error.ThrowIfError(Module1.AnnotationSetAppearanceStream(m_pAnnotation, id.mObject, id.mGeneration));
			GC.KeepAlive(this);
		}
	}

	public partial class Document
	{
		/// <summary>Embeds the file at path in the document; its file specification, once the engine has read it.</summary>
		public IAsyncOperationWithProgress<FileSpecification, double> EmbedFileAsync(string path)
		{
			return AsyncInfo.Run<FileSpecification, double>((cancellationToken, progress) => Task.Run(() => EmbedFile(path, progress), cancellationToken));
		}

		private unsafe FileSpecification EmbedFile(string path, IProgress<double> progress)
		{
			CPdfFileSpecification* fileSpecification = null;
			fixed (char* p = path)
				Error.ThrowIfError(Module1.DocumentEmbedFile(m_pDocument, p, &fileSpecification));
			progress?.Report(1.0);
			var result = FileSpecification.Create(m_pDocument, fileSpecification);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>The reference of the page at index (0-based).</summary>
		public unsafe ObjectId GetPageId(int index)
		{
			ObjectId id = default(ObjectId);
			Error.ThrowIfError(Module1.DocumentGetPageId(m_pDocument, index, &id.mObject, &id.mGeneration));
			GC.KeepAlive(this);
			return id;
		}
	}

	public partial class ActionURI
	{
		public unsafe string URI
		{
			get
			{
				char* uri = Module1.ActionURIGetURI(m_pAction);
				string result = uri != null ? new string(uri) : null;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>A new action of document that opens uri (isMap: the click's position is appended).</summary>
		public static unsafe ActionURI Create(Document document, string uri, bool isMap)
		{
			CPdfAction* action = null;
			fixed (char* u = uri)
				Error.ThrowIfError(Module1.ActionURICreate(document.PdfDocument(), u, isMap, &action));
			GC.KeepAlive(document);
			return new ActionURI(action);
		}
	}

	public partial class ActionGoTo
	{
		/// <summary>A new action of document that goes to (left, top) of the page pageId, at zoom (null keeps the current zoom).</summary>
		public static unsafe ActionGoTo CreateXYZ(Document document, ObjectId pageId, double left, double top, double? zoom)
		{
			CPdfAction* action = null;
			Error.ThrowIfError(Module1.ActionGoToCreateXYZ(document.PdfDocument(), pageId.mObject, pageId.mGeneration, left, top, zoom ?? 0, zoom.HasValue, &action));
			GC.KeepAlive(document);
			return new ActionGoTo(action);
		}
	}

	public partial class DimensionAnnotation
	{
		/// <summary>The measured length or area, as the annotation's measure formats it.</summary>
		public unsafe string GetDimension()
		{
			char* dimension = Module1.DimensionAnnotationGetDimension(m_pAnnotation);
			string result = dimension != null ? new string(dimension) : null;
			GC.KeepAlive(this);
			return result;
		}
	}

	public partial class LineAnnotation
	{
		public unsafe Point Point1
		{
			get { return GetLinePoint(0); }
			set { SetLinePoint(0, value); }
		}

		public unsafe Point Point2
		{
			get { return GetLinePoint(1); }
			set { SetLinePoint(1, value); }
		}

		/// <summary>Where the leader line of Point1 ends, in user space.</summary>
		public Point LeaderPoint1 => GetLinePoint(2);

		/// <summary>Where the leader line of Point2 ends, in user space.</summary>
		public Point LeaderPoint2 => GetLinePoint(3);

		private unsafe Point GetLinePoint(int index)
		{
			Point point = default(Point);
			Module1.LineAnnotationGetPoint(m_pAnnotation, index, (CPdfPoint*)&point);
			GC.KeepAlive(this);
			return point;
		}

		private unsafe void SetLinePoint(int index, Point point)
		{
			Error.ThrowIfError(Module1.LineAnnotationSetPoint(m_pAnnotation, index, (CPdfPoint*)&point));
			GC.KeepAlive(this);
		}
	}

	public partial class RedactAnnotation
	{
		/// <summary>The colour that marks the area before redaction; null when it has none.</summary>
		public unsafe Rgb? HighlightColor
		{
			get
			{
				Rgb rgb = default(Rgb);
				bool hasColor = Module1.RedactAnnotationGetColor(m_pAnnotation, false, &rgb.R, &rgb.G, &rgb.B);
				GC.KeepAlive(this);
				return hasColor ? rgb : (Rgb?)null;
			}
			set
			{
				if (value is Rgb rgb)
					SetHighlightColor(rgb.R, rgb.G, rgb.B);
				else
					ClearHighlightColor();
			}
		}

		/// <summary>The colour that fills the area once redacted; null when it has none.</summary>
		public unsafe Rgb? InteriorColor
		{
			get
			{
				Rgb rgb = default(Rgb);
				bool hasColor = Module1.RedactAnnotationGetColor(m_pAnnotation, true, &rgb.R, &rgb.G, &rgb.B);
				GC.KeepAlive(this);
				return hasColor ? rgb : (Rgb?)null;
			}
			set
			{
				if (value is Rgb rgb)
					SetInteriorColor(rgb.R, rgb.G, rgb.B);
				else
					ClearInteriorColor();
			}
		}

		/// <summary>The text written over the redacted area.</summary>
		public unsafe string OverlayText
		{
			get
			{
				char* text = Module1.RedactAnnotationGetOverlayText(m_pAnnotation);
				string result = text != null ? new string(text) : null;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				fixed (char* text = value)
					Error.ThrowIfError(Module1.RedactAnnotationSetOverlayText(m_pAnnotation, text));
				GC.KeepAlive(this);
			}
		}

		/// <summary>The style of the overlay text; the caller owns the returned object.</summary>
		public unsafe RichTextStyle GetDefaultStyle()
		{
			RichTextStyle richTextStyle = new RichTextStyle();
			Error.ThrowIfError(Module1.RedactAnnotationGetDefaultStyle(m_pAnnotation, richTextStyle.PdfStyle()));
			GC.KeepAlive(this);
			return richTextStyle;
		}
	}

	public partial class FormField
	{
		/// <summary>The field's name shown to the user (its TU entry); null when it has none.</summary>
		public unsafe string AlternateName
		{
			get
			{
				char* name = Module1.FormFieldGetAlternateName(m_pField);
				string result = name != null ? new string(name) : null;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				fixed (char* name = value)
					Error.ThrowIfError(Module1.FormFieldSetAlternateName(m_pField, name));
				GC.KeepAlive(this);
			}
		}
	}

	/// <summary>The press of the mouse on a widget, as the engine hands it to the field's scripts.</summary>
	public class MouseDownEvent : Event
	{
		public unsafe MouseDownEvent(WidgetAnnotation widget)
		{
			CPdfEvent* e = null;
			Error.ThrowIfError(Module1.CreateMouseEvent(widget.Widget(), true, &e));
			GC.KeepAlive(widget);
			m_pEvent = e;
		}
	}

	/// <summary>The release of the mouse on a widget, as the engine hands it to the field's scripts.</summary>
	public class MouseUpEvent : Event
	{
		public unsafe MouseUpEvent(WidgetAnnotation widget)
		{
			CPdfEvent* e = null;
			Error.ThrowIfError(Module1.CreateMouseEvent(widget.Widget(), false, &e));
			GC.KeepAlive(widget);
			m_pEvent = e;
		}
	}

	public partial class FormLayoutRoot
	{
		/// <summary>A new, empty form XObject content of document, to be laid out and committed.</summary>
		public static unsafe FormLayoutRoot Create(Document document)
		{
			CPdfFormLayoutRoot* layout = null;
			Error.ThrowIfError(Module1.FormLayoutRootCreate(document.PdfDocument(), &layout));
			GC.KeepAlive(document);
			return new FormLayoutRoot(layout) { mDocument = document };
		}

		/// <summary>The form's matrix (its Matrix entry), from form space to the space it is drawn in.</summary>
		public unsafe Matrix Matrix
		{
			set
			{
				Error.ThrowIfError(Module1.FormLayoutRootSetMatrix(PdfFormLayoutRoot, (CPdfMatrix*)&value));
				GC.KeepAlive(this);
			}
		}

		/// <summary>The form's box (its BBox entry), in form space.</summary>
		public unsafe Rect BoundingBox
		{
			get
			{
				Rect rect = default(Rect);
				Error.ThrowIfError(Module1.FormLayoutRootGetBoundingBox(PdfFormLayoutRoot, (CPdfRect*)&rect));
				GC.KeepAlive(this);
				return rect;
			}
			set
			{
				Error.ThrowIfError(Module1.FormLayoutRootSetBoundingBox(PdfFormLayoutRoot, (CPdfRect*)&value));
				GC.KeepAlive(this);
			}
		}
	}
}

namespace PDF.Core
{
	public static class Math
	{
		/// <summary>The rotation by degrees counterclockwise in user space (a page's rotation, which turns it clockwise on screen).</summary>
		public static PDF.Matrix RotationMatrix(int degrees)
		{
			switch (((degrees % 360) + 360) % 360)
			{
				case 0: return new PDF.Matrix(1, 0, 0, 1, 0, 0);
				case 90: return new PDF.Matrix(0, 1, -1, 0, 0, 0);
				case 180: return new PDF.Matrix(-1, 0, 0, -1, 0, 0);
				case 270: return new PDF.Matrix(0, -1, 1, 0, 0, 0);
				default:
					double radians = degrees * System.Math.PI / 180;
					double cos = System.Math.Cos(radians), sin = System.Math.Sin(radians);
					return new PDF.Matrix(cos, sin, -sin, cos, 0, 0);
			}
		}
	}
}
