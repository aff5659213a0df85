using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace PDF.Controls
{
	// What the OCR dialog (119's OCRPerformViewModel) and the signatures side bar (119's
	// DigitalSignaturesView) ask of the open document.
	public partial class PagedDocument
	{
		/// <summary>
		/// Recognizes the pages' text off the calling thread.
		/// </summary>
		public Task RecognizeTextAsync(IEnumerable<string> languages, IReadOnlyList<ObjectId> pages, IProgress<float> progress, CancellationToken cancellationToken)
		{
			return Task.Run(() => Document.RecognizeText(languages, pages, cancellationToken, progress), cancellationToken);
		}

		/// <summary>The zero-based number of the page with the given object id; null when the document has no such page.</summary>
		public int? TryGetPageNumber(ObjectId pageId)
		{
			try
			{
				return GetPageNumber(pageId);
			}
			catch (Error)
			{
				return null;
			}
		}
	}
}
