using System;

namespace PDF
{
	// The halves of the wrapper's classes that the editor's convert-from-text dialog (092's
	// ConvertFromTxtDialogViewModel) calls to write a new document in a temporary environment:
	// each hands its arguments to the engine and turns the engine's error code into an Error.

	public partial class DocumentEnvironment
	{
		/// <summary>A temporary environment on the host's environment of the given one.</summary>
		public static unsafe DocumentEnvironment CreateTempEnvironment(DocumentEnvironment environment)
		{
			CPdfDocumentEnvironmentImpl* pEnvironment = null;
			Error.ThrowIfError(Module1.CreateTempDocumentEnvironment(environment.PdfEnvironment(), &pEnvironment));
			GC.KeepAlive(environment);
			return new DocumentEnvironment(environment.Environment, pEnvironment);
		}
	}

	public partial class Document
	{
		/// <summary>Writes the whole document to path at once (not incrementally).</summary>
		public unsafe void Save(string path, IProgress<float> progress = null)
		{
			fixed (char* pPath = path)
			{
				Error.ThrowIfError(SaveInternal(pPath, false, false));
			}
			progress?.Report(1f);
			GC.KeepAlive(this);
		}

		/// <summary>Close with the engine's flag given (the parameterless Close gives false).</summary>
		public unsafe void Close(bool flag)
		{
			if (mCloseTaskCompletionSource == null)
			{
				CPdfDocument.Close(m_pDocument, flag);
				GC.KeepAlive(this);
			}
		}
	}

	public partial class Page
	{
		/// <summary>The document's page whose object the id names.</summary>
		public static unsafe Page Open(Document document, ObjectId id)
		{
			CPdfPage* page = null;
			Error.ThrowIfError(Module1.PageOpen(document.PdfDocument(), id.mObject, id.mGeneration, &page));
			GC.KeepAlive(document);
			return new Page(document, page);
		}
	}

	public partial class VariableTextBlock
	{
		/// <summary>The width, in points, at which the block's paragraphs wrap.</summary>
		public unsafe void SetParagraphWidth(double width)
		{
			Error.ThrowIfError(Module1.VariableTextBlockSetParagraphWidth((CPdfVariableTextBlock*)PdfLayoutElement, width));
			GC.KeepAlive(this);
		}

		public unsafe bool WordWrap
		{
			get
			{
				bool result = Module1.VariableTextBlockGetWordWrap((CPdfVariableTextBlock*)PdfLayoutElement);
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				Error.ThrowIfError(Module1.VariableTextBlockSetWordWrap((CPdfVariableTextBlock*)PdfLayoutElement, value));
				GC.KeepAlive(this);
			}
		}
	}
}
