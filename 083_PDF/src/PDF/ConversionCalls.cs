using System;
using System.Threading;

namespace PDF
{
	// The half of the wrapper's Utils that the editor's export to HTML and plain text (092's
	// PDFEditorWindow) calls: the engine converts the PDF file at srcPath into dstPath.

	public partial class Utils
	{
		public static unsafe void ConvetToHtml(string srcPath, string dstPath, IProgress<float> progress, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			fixed (char* pSrc = srcPath)
			fixed (char* pDst = dstPath)
			{
				Error.ThrowIfError(Module1.ConvertFileToHtml(pSrc, pDst));
			}
			progress?.Report(1);
		}

		public static unsafe void ConvetToPlainText(string srcPath, string dstPath, IProgress<float> progress, CancellationToken cancellationToken)
		{
			cancellationToken.ThrowIfCancellationRequested();
			fixed (char* pSrc = srcPath)
			fixed (char* pDst = dstPath)
			{
				Error.ThrowIfError(Module1.ConvertFileToPlainText(pSrc, pDst));
			}
			progress?.Report(1);
		}
	}
}
