using System;
using System.Collections.Generic;
using System.Threading;

namespace PDF
{
	// The half of the wrapper's Document that the OCR dialog (119's OCRPerformViewModel, through
	// 065's PagedDocument) calls: the engine recognizes a page's text with the Tesseract data of the
	// environment's TesseractDir.

	public partial class Document
	{
		/// <summary>
		/// Recognizes the text of the pages that the ids name, one page at a time, in the languages
		/// given (joined with '+'); a cancel stops between pages, and progress is the fraction of
		/// pages done.
		/// </summary>
		public unsafe void RecognizeText(IEnumerable<string> languages, IReadOnlyList<ObjectId> pages, CancellationToken cancellationToken, IProgress<float> progress)
		{
			fixed (char* names = string.Join("+", languages ?? new string[0]))
			{
				for (int i = 0; i < pages.Count; i++)
				{
					cancellationToken.ThrowIfCancellationRequested();
					Error.ThrowIfError(Module1.DocumentRecognizePageText(m_pDocument, pages[i].mObject, pages[i].mGeneration, names));
					progress?.Report((float)(i + 1) / pages.Count);
				}
			}
			GC.KeepAlive(this);
		}
	}
}
