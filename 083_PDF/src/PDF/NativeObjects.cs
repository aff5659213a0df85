namespace PDF
{
	// The halves of the wrapper's classes that take their native objects from the engine (the
	// constructors that their subclasses and factories call) and give them back (the releases
	// that their Dispose methods and finalizers call). A release clears its pointer, so a second
	// call does nothing.

	public partial class Object
	{
		private unsafe void ReleaseObject()
		{
			if (m_pObject != null)
			{
				m_pObject->Release();
				m_pObject = null;
			}
		}
	}

	public partial class Array
	{
		private unsafe void ReleaseNativeArray()
		{
			if (m_pArray != null)
			{
				UnsafeNativeMethods.ReleasePdfArray(m_pArray);
				m_pArray = null;
			}
		}
	}

	public partial class LayoutElement
	{
		internal unsafe LayoutElement(CPdfLayoutElement* element)
		{
			m_pLayoutElement = element;
		}

		private unsafe void ReleaseElement()
		{
			if (m_pLayoutElement != null)
			{
				m_pLayoutElement->Release();
				m_pLayoutElement = null;
			}
		}
	}

	public partial class RichTextElement
	{
		private unsafe void FreeElement()
		{
			if (m_pElement != null)
			{
				m_pElement->Release();
				m_pElement = null;
			}
		}
	}

	public partial class PageRichText
	{
		private unsafe void ReleaseText()
		{
			if (m_text != null)
			{
				m_text->Release();
				m_text = null;
			}
		}
	}

	public partial class Text
	{
		internal unsafe Text(CPdfText* text)
		{
			m_pText = text;
		}

		private unsafe void Release()
		{
			if (m_pText != null)
			{
				m_pText->Release();
				m_pText = null;
			}
		}
	}

	internal partial class PageTextWrapper
	{
		private unsafe void Release()
		{
			if (m_pText != null)
			{
				m_pText->Release();
				m_pText = null;
			}
		}
	}

	public partial class PrivateKey
	{
		private unsafe void Release()
		{
			if (mPrivateKey != null)
			{
				mPrivateKey->Release();
				mPrivateKey = null;
			}
		}
	}

	public partial class RemoteIdentity
	{
		private unsafe void Release()
		{
			if (mIdentity != null)
			{
				mIdentity->Release();
				mIdentity = null;
			}
		}
	}

	public partial class RemoteIdentityStore
	{
		private unsafe void Release()
		{
			if (mStore != null)
			{
				mStore->Release();
				mStore = null;
			}
		}
	}

	public partial class Destination
	{
		/// <summary>
		/// Wraps the engine's destination; null for none.
		/// </summary>
		internal static unsafe Destination FromNative(CPdfDestination* destination)
		{
			return destination != null ? new Destination { m_pDestination = destination } : null;
		}

		/// <summary>
		/// The index of the document's page that the destination points at.
		/// </summary>
		public unsafe int GetPage(Document document)
		{
			int page = -1;
			Error.ThrowIfError(Module1.DestinationGetPage(m_pDestination, document.PdfDocument(), &page));
			System.GC.KeepAlive(this);
			return page;
		}

		private unsafe void Release()
		{
			if (m_pDestination != null)
			{
				m_pDestination->Release();
				m_pDestination = null;
			}
		}
	}

	public partial class FormField
	{
		public unsafe FormField(Document document, CPdfFormField* field)
		{
			mDocument = document;
			m_pField = field;
		}

		private unsafe void Release()
		{
			if (m_pField != null)
			{
				m_pField->Release();
				m_pField = null;
			}
		}
	}

	public partial class Annotation
	{
		public unsafe Annotation(Document document, CPdfAnnotation* annotation)
		{
			m_document = document;
			m_pAnnotation = annotation;
		}

		private unsafe void FreeAnnotation()
		{
			if (m_pAnnotation != null)
			{
				m_pAnnotation->Release();
				m_pAnnotation = null;
			}
		}
	}

	public partial class NumberFormat
	{
		private unsafe void FreeNumberFormat()
		{
			if (m_pNumberFormat != null)
			{
				m_pNumberFormat->Release();
				m_pNumberFormat = null;
			}
		}
	}

	public partial class Measure
	{
		protected unsafe Measure(CPdfMeasure* measure)
		{
			m_pMeasure = measure;
		}

		private unsafe void FreeMeasure()
		{
			if (m_pMeasure != null)
			{
				m_pMeasure->Release();
				m_pMeasure = null;
			}
		}
	}

	public partial class Bitmap
	{
		private unsafe void ReleaseBitmap()
		{
			if (m_pBitmap != null)
			{
				m_pBitmap->Release();
				m_pBitmap = null;
			}
			if (mOwnsBuffer && mPtr != System.IntPtr.Zero)
			{
				System.Runtime.InteropServices.Marshal.FreeHGlobal(mPtr);
				mPtr = System.IntPtr.Zero;
			}
		}
	}

	public partial class SecurityHandler
	{
		internal unsafe SecurityHandler(Document document, CPdfSecurityHandler* handler)
		{
			mDocument = document;
			m_pSecurityHandler = handler;
		}

		private unsafe void lde()
		{
			if (m_pSecurityHandler != null)
			{
				m_pSecurityHandler->Release();
				m_pSecurityHandler = null;
			}
		}
	}

	public partial class PagesImporter
	{
		private unsafe void lbg()
		{
			if (m_task != null)
			{
				m_task->Release();
				m_task = null;
			}
		}
	}

	public partial class PageImporter
	{
		private unsafe void lim()
		{
			if (m_pPageImporter != null)
			{
				m_pPageImporter->Release();
				m_pPageImporter = null;
			}
		}
	}

	public partial class Signature
	{
		private unsafe Signature(CPdfSignature* signature)
		{
			m_pSignature = signature;
		}

		private unsafe void Release()
		{
			if (m_pSignature != null)
			{
				m_pSignature->Release();
				m_pSignature = null;
			}
		}
	}

	public partial class Form
	{
		internal unsafe Form(Document document, CPdfForm* form)
		{
			m_document = document;
			m_pForm = form;
		}

		private unsafe void Release()
		{
			if (m_pForm != null)
			{
				m_pForm->Release();
				m_pForm = null;
			}
		}
	}

	public partial class Certificate
	{
		private unsafe void Release()
		{
			if (m_pCertificate != null)
			{
				m_pCertificate->Release();
				m_pCertificate = null;
			}
		}
	}

	public partial class TimeStamp
	{
		private unsafe void Release()
		{
			if (m_pTimeStamp != null)
			{
				m_pTimeStamp->Release();
				m_pTimeStamp = null;
			}
		}
	}

	public partial class Action
	{
		public unsafe Action(CPdfAction* action)
		{
			m_pAction = action;
		}

		/// <summary>
		/// The wrapper class of the native action's type (a plain Action for a type that has none); null for none.
		/// </summary>
		internal static unsafe Action FromNative(CPdfAction* action)
		{
			if (action == null)
				return null;
			switch (action->GetActionType())
			{
				case CPdfAction.TType.GoTo: return new ActionGoTo(action);
				case CPdfAction.TType.GoToR: return new ActionGoToRemote(action);
				case CPdfAction.TType.Launch: return new ActionLaunch(action);
				case CPdfAction.TType.URI: return new ActionURI(action);
				case CPdfAction.TType.Named: return new ActionNamed(action);
				case CPdfAction.TType.JavaScript: return new ActionJS(action);
				case CPdfAction.TType.ResetForm: return new ActionResetForm(action);
				default: return new Action(action);
			}
		}

		private unsafe void Release()
		{
			if (m_pAction != null)
			{
				m_pAction->Release();
				m_pAction = null;
			}
		}
	}

	public partial class FileSpecification
	{
		private unsafe int Init(CPdfDocument* document, CPdfFileSpecification* fileSpecification)
		{
			m_pFS = fileSpecification;
			return 0;
		}

		private unsafe void Release()
		{
			if (m_pFS != null)
			{
				m_pFS->Release();
				m_pFS = null;
			}
		}
	}
}

namespace PDF
{
	public partial class Annotation
	{
		/// <summary>
		/// Wraps the engine's annotation as the wrapper's class for its subtype; a subtype that
		/// has no class of its own is a plain Annotation.
		/// </summary>
		internal static unsafe Annotation FromNative(Document document, CPdfAnnotation* annotation)
		{
			switch (annotation->GetAnnotationType())
			{
				case CPdfAnnotation.TType.Text: return new TextAnnotation(document, annotation);
				case CPdfAnnotation.TType.Link: return new LinkAnnotation(document, annotation);
				case CPdfAnnotation.TType.FreeText: return new FreeTextAnnotation(document, annotation);
				case CPdfAnnotation.TType.Line: return new LineAnnotation(document, annotation);
				case CPdfAnnotation.TType.Square: return new SquareAnnotation(document, annotation);
				case CPdfAnnotation.TType.Circle: return new CircleAnnotation(document, annotation);
				case CPdfAnnotation.TType.Polygon: return new PolygonAnnotation(document, annotation);
				case CPdfAnnotation.TType.PolyLine: return new PolylineAnnotation(document, annotation);
				case CPdfAnnotation.TType.Highlight: return new HighlightAnnotation(document, annotation);
				case CPdfAnnotation.TType.Underline: return new UnderlineAnnotation(document, annotation);
				case CPdfAnnotation.TType.StrikeOut: return new StrikeOutAnnotation(document, annotation);
				case CPdfAnnotation.TType.Stamp: return new StampAnnotation(document, annotation);
				case CPdfAnnotation.TType.Ink: return new InkAnnotation(document, annotation);
				case CPdfAnnotation.TType.Popup: return new PopupAnnotation(document, annotation);
				case CPdfAnnotation.TType.FileAttachment: return new FileAttachmentAnnotation(document, annotation);
				case CPdfAnnotation.TType.Widget: return new WidgetAnnotation(document, annotation);
				case CPdfAnnotation.TType.Redact: return new RedactAnnotation(document, annotation);
				case CPdfAnnotation.TType.Sound: return new SoundAnnotation(document, annotation);
				default: return new Annotation(document, annotation);
			}
		}

		/// <summary>
		/// The annotation's text (its Contents entry); null when it has none.
		/// </summary>
		public unsafe string Contents
		{
			get
			{
				char* contents = Module1.AnnotationGetContents(m_pAnnotation);
				string result = contents != null ? new string(contents) : null;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				fixed (char* contents = value)
					Error.ThrowIfError(Module1.AnnotationSetContents(m_pAnnotation, contents));
				GC.KeepAlive(this);
			}
		}
	}

	public partial class MarkupAnnotation
	{
		/// <summary>
		/// The author that the markup annotation names (its T entry); null when it has none.
		/// </summary>
		public unsafe string Title
		{
			get
			{
				char* title = Module1.MarkupAnnotationGetTitle(m_pAnnotation);
				string result = title != null ? new string(title) : null;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				fixed (char* title = value)
					Error.ThrowIfError(Module1.MarkupAnnotationSetTitle(m_pAnnotation, title));
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// When the annotation was last changed, as the PDF date string it holds (its M entry).
		/// </summary>
		public unsafe string Date
		{
			get
			{
				char* date = Module1.AnnotationGetModificationDate(m_pAnnotation);
				string result = date != null ? new string(date) : null;
				GC.KeepAlive(this);
				return result;
			}
		}
	}

	public partial class Annotation
	{
		/// <summary>
		/// The document's annotation whose object the id names.
		/// </summary>
		public static unsafe Annotation Create(Document document, ObjectId id)
		{
			CPdfAnnotation* annotation = null;
			Error.ThrowIfError(Module1.DocumentGetAnnotation(document.PdfDocument(), id.mObject, id.mGeneration, &annotation));
			return FromNative(document, annotation);
		}

		/// <summary>
		/// The reference of the page that the annotation is on.
		/// </summary>
		public unsafe ObjectId PageId
		{
			get
			{
				ObjectId id;
				Error.ThrowIfError(Module1.AnnotationGetPageId(m_pAnnotation, &id.mObject, &id.mGeneration));
				System.GC.KeepAlive(this);
				return id;
			}
		}
	}

	public partial class Document
	{
		/// <summary>
		/// The document's signatures, in the order they were applied.
		/// </summary>
		public unsafe System.Collections.Generic.IReadOnlyList<Signature> Signatures
		{
			get
			{
				var signatures = new System.Collections.Generic.List<Signature>();
				uint count = Module1.DocumentGetSignaturesCount(m_pDocument);
				for (uint i = 0; i < count; i++)
				{
					CPdfSignature* signature = null;
					Error.ThrowIfError(Module1.DocumentGetSignature(m_pDocument, i, &signature));
					signatures.Add(Signature.Create(signature));
				}
				System.GC.KeepAlive(this);
				return signatures;
			}
		}
	}

	public partial class Signature
	{
		/// <summary>
		/// The reference of the signature field that holds the signature.
		/// </summary>
		public unsafe ObjectId FormFieldId
		{
			get
			{
				ObjectId id;
				Error.ThrowIfError(Module1.SignatureGetFormFieldId(m_pSignature, &id.mObject, &id.mGeneration));
				System.GC.KeepAlive(this);
				return id;
			}
		}
	}

	public partial class Form
	{
		/// <summary>
		/// The field whose object the id names, as the wrapper's class for its kind; null when the
		/// form has none.
		/// </summary>
		public unsafe FormField FindField(ObjectId id)
		{
			CPdfFormField* field = null;
			Error.ThrowIfError(Module1.FormFindField(m_pForm, id.mObject, id.mGeneration, &field));
			System.GC.KeepAlive(this);
			return FormField.FromNative(m_document, field);
		}

		/// <summary>
		/// The form's signature fields, signed or not.
		/// </summary>
		public unsafe System.Collections.Generic.IReadOnlyList<SignatureFormField> GetSignatureFields()
		{
			var fields = new System.Collections.Generic.List<SignatureFormField>();
			uint count = Module1.FormGetSignatureFieldsCount(m_pForm);
			for (uint i = 0; i < count; i++)
			{
				CPdfSignatureFormField* field = null;
				Error.ThrowIfError(Module1.FormGetSignatureField(m_pForm, i, &field));
				fields.Add(new SignatureFormField(m_document, field));
			}
			System.GC.KeepAlive(this);
			return fields;
		}
	}
}
