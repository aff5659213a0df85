using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace PDF
{
	// The halves of the wrapper's classes that hold the full forms of methods whose shorter
	// overloads the rest of each class declares and calls: each hands its arguments to the engine
	// and turns the engine's error code into an Error.

	public partial class Document
	{
		public unsafe void InsertPages(int position, int count, Rect boundingBox, double userUnit, bool extendEndingPageLabelsRange)
		{
			Error.ThrowIfError(m_pDocument->InsertPages((uint)position, (uint)count, (CPdfRect*)&boundingBox, userUnit, extendEndingPageLabelsRange));
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The ranges are the print dialog's, 1-based with both ends included; the pages go in at
		/// dstIndex in the order given.
		/// </summary>
		public unsafe void ImportPages(Document srcDocument, IEnumerable<System.Windows.Controls.PageRange> srcRanges, int dstIndex, bool extendPageLabelsRange, CancellationToken cancellationToken, IProgress<float> progress)
		{
			foreach (var range in srcRanges)
			{
				cancellationToken.ThrowIfCancellationRequested();
				int count = range.PageTo - range.PageFrom + 1;
				Error.ThrowIfError(m_pDocument->ImportPages(srcDocument.PdfDocument(), (uint)(range.PageFrom - 1), (uint)count, (uint)dstIndex, extendPageLabelsRange));
				dstIndex += count;
			}
			progress?.Report(1f);
			GC.KeepAlive(srcDocument);
			GC.KeepAlive(this);
		}

		public Task EmbedAnnotationsAsync(ISet<ObjectId> annotations, bool embedAll, CancellationToken cancellationToken, IProgress<float> progress)
		{
			return Task.Run(() => EmbedAnnotations(annotations, embedAll, cancellationToken, progress), cancellationToken);
		}

		private unsafe void EmbedAnnotations(ISet<ObjectId> annotations, bool embedAll, CancellationToken cancellationToken, IProgress<float> progress)
		{
			int error = m_pDocument->EmbedAnnotations(embedAll);
			Error.ThrowIfCancelled(error);
			Error.ThrowIfError(error);
			foreach (var id in annotations)
			{
				cancellationToken.ThrowIfCancellationRequested();
				Error.ThrowIfError(m_pDocument->EmbedAnnotation(id.mObject, id.mGeneration));
			}
			progress?.Report(1f);
			GC.KeepAlive(this);
		}

		public unsafe void EvaluateScript(string script, string mimeType)
		{
			fixed (char* pScript = script)
			fixed (char* pMimeType = mimeType)
			{
				Error.ThrowIfError(m_pDocument->EvaluateScript(pScript, pMimeType));
			}
			GC.KeepAlive(this);
		}
	}

	public partial class Text
	{
		public unsafe void SetCursor(int position, bool keepAnchorPosition, bool visual)
		{
			m_pText->SetCursor((ulong)position, keepAnchorPosition, visual);
			GC.KeepAlive(this);
		}
	}

	public partial class VariableTextBlock
	{
		internal unsafe VariableTextBlock(CPdfVariableTextBlock* block)
			: base((CPdfLayoutBlock*)block)
		{
		}

		public unsafe int Replace(int offset, int length, RichTextElement richText, int? distributeTableIndex)
		{
			ulong caret = 0;
			Error.ThrowIfError(((CPdfVariableTextBlock*)PdfLayoutElement)->Replace((ulong)offset, (ulong)length, richText.PdfTextElement, distributeTableIndex ?? -1, &caret));
			GC.KeepAlive(this);
			return (int)caret;
		}

		public unsafe int Replace(int offset, int length, string replacement, bool keepStyle)
		{
			ulong caret = 0;
			fixed (char* pReplacement = replacement)
			{
				Error.ThrowIfError(((CPdfVariableTextBlock*)PdfLayoutElement)->Replace((ulong)offset, (ulong)length, pReplacement, keepStyle, &caret));
			}
			GC.KeepAlive(this);
			return (int)caret;
		}

		public unsafe void Format(int offset, int length, RichTextStyle style, bool merge)
		{
			Error.ThrowIfError(((CPdfVariableTextBlock*)PdfLayoutElement)->Format((ulong)offset, (ulong)length, style.PdfStyle(), merge));
			GC.KeepAlive(this);
		}
	}

	public partial class ChoiceFormField
	{
		public unsafe int AddOption(string name, string exportValue)
		{
			ulong index = 0;
			fixed (char* pName = name)
			fixed (char* pExportValue = exportValue)
			{
				Error.ThrowIfError(((CPdfChoiceField*)PdfFormField())->AddOption(pName, pExportValue, &index));
			}
			GC.KeepAlive(this);
			return (int)index;
		}
	}

	public partial class Form
	{
		/// <summary>
		/// Adds a field of the kind T (text, button, choice or signature) with the given name; a
		/// null name lets the engine choose one.
		/// </summary>
		public unsafe FormField AddField<T>(string name) where T : FormField
		{
			fixed (char* pName = name)
			{
				if (typeof(T) == typeof(TextFormField))
				{
					CPdfTextFormField* field = null;
					Error.ThrowIfError(m_pForm->AddTextField(pName, &field));
					return new TextFormField(m_document, field);
				}
				if (typeof(T) == typeof(ButtonFormField))
				{
					CPdfButtonField* field = null;
					Error.ThrowIfError(m_pForm->AddButtonField(pName, &field));
					return new ButtonFormField(m_document, field);
				}
				if (typeof(T) == typeof(ChoiceFormField))
				{
					CPdfChoiceField* field = null;
					Error.ThrowIfError(m_pForm->AddChoiceField(pName, &field));
					return new ChoiceFormField(m_document, field);
				}
				CPdfSignatureFormField* signatureField = null;
				Error.ThrowIfError(m_pForm->AddSignatureField(pName, &signatureField));
				return new SignatureFormField(m_document, signatureField);
			}
		}
	}

	public partial class Utils
	{
		private static unsafe void ExportXFA(Document document, string path, string packet)
		{
			fixed (char* pPath = path)
			fixed (char* pPacket = packet)
			{
				Error.ThrowIfError(document.PdfDocument()->ExportXFA(pPath, pPacket));
			}
			GC.KeepAlive(document);
		}

		private static unsafe void ImportXFA(Document document, string path, string packet)
		{
			fixed (char* pPath = path)
			fixed (char* pPacket = packet)
			{
				Error.ThrowIfError(document.PdfDocument()->ImportXFA(pPath, pPacket));
			}
			GC.KeepAlive(document);
		}
	}

	public partial class PageLayoutRoot
	{
		/// <summary>
		/// Places the image XObject id on the page, under parent (the root where null) and before
		/// the element before (at the end where null).
		/// </summary>
		public unsafe ImageLayout InsertImage(Matrix matrix, ObjectId id, BlockLayoutElement parent, LayoutElement before)
		{
			CPdfImageLayout* image = null;
			Error.ThrowIfError(PdfPageLayout->InsertImage((CPdfMatrix*)&matrix, id.mObject, id.mGeneration, ParentBlock(parent), BeforeElement(before), &image));
			GC.KeepAlive(this);
			return new ImageLayout(image);
		}

		/// <summary>
		/// Places the image XObject id on the page at pt, scaled by scale (its own size where 0).
		/// </summary>
		public unsafe ImageLayout InsertImage(Point pt, ObjectId id, double scale, BlockLayoutElement parent, LayoutElement before)
		{
			CPdfImageLayout* image = null;
			Error.ThrowIfError(PdfPageLayout->InsertImage((CPdfPoint*)&pt, scale, id.mObject, id.mGeneration, ParentBlock(parent), BeforeElement(before), &image));
			GC.KeepAlive(this);
			return new ImageLayout(image);
		}

		private static unsafe CPdfLayoutBlock* ParentBlock(BlockLayoutElement parent)
		{
			return parent != null ? (CPdfLayoutBlock*)parent.PdfLayoutElement : null;
		}

		private static unsafe CPdfLayoutElement* BeforeElement(LayoutElement before)
		{
			return before != null ? before.PdfLayoutElement : null;
		}
	}

	public partial class PageLayout
	{
		/// <summary>
		/// Places the image XObject id on the page at pt, scaled by scale (its own size where 0).
		/// </summary>
		public unsafe ImageLayout InsertImage(Point pt, ObjectId id, double scale)
		{
			CPdfImageLayout* image = null;
			Error.ThrowIfError(NativeMethods.PageLayoutInsertImage(PdfPageLayout, (CPdfPoint*)&pt, scale, id.mObject, id.mGeneration, &image));
			GC.KeepAlive(this);
			return new ImageLayout(image);
		}
	}

	public partial class JSEventQueue
	{
		/// <summary>
		/// Builds the engine's JavaScript event queue: an environment over the resource manager,
		/// a JavaScript engine from CreateJSEngine, and the queue over both, which then runs the
		/// setup scripts in order. The first error code stops it.
		/// </summary>
		protected unsafe int Init(ResourceManager resourceManager, string[] setupScriptPaths, IJSEngineCallback callback, bool postponeInitEvents)
		{
			IPdfEnvironment* environment = null;
			int error = Module1.CreateEnvironmentWrapper(resourceManager, &environment);
			if (error != 0)
				return error;
			CPdfJSEngine* engine = null;
			error = CreateJSEngine(callback, environment, &engine);
			if (error != 0)
				return error;
			CPdfJSEventQueue* queue = null;
			error = Module1.CreateJSEventQueue(environment, engine, postponeInitEvents, &queue);
			if (error != 0)
				return error;
			m_pEventQueue = queue;
			foreach (string path in setupScriptPaths ?? new string[0])
			{
				fixed (char* pPath = path)
				{
					error = Module1.JSEventQueueAddSetupScript(queue, pPath);
				}
				if (error != 0)
					return error;
			}
			return 0;
		}

		private unsafe void gia()
		{
			if (m_pEventQueue != null)
			{
				Module1.DestroyJSEventQueue(m_pEventQueue);
				m_pEventQueue = null;
			}
		}
	}
}
