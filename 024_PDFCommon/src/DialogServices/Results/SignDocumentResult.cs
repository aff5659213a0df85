/*
 * Internal dialog result that reports only whether the document was signed.
 */
using QuareFen.Framework.Wpf.DialogService;

namespace PDFCommon.DialogServices.Results
{
    internal class SignDocumentResult : IDialogResult
    {
        public SignDocumentResult(bool isSigned)
        {
            IsSigned = isSigned;
        }

        public bool IsSigned { get; }
    }
}
