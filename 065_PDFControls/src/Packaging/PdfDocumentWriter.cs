/*
 * Keeps a Document and hands it to a fresh form or image XObject writer on each call, so every
 * writer commits its objects into that same document.
 */
using PDF;

namespace PDF.Controls.Packaging
{
    public class PdfDocumentWriter
    {
        #region Variables

        protected Document Document;

        #endregion

        #region Constructors

        private PdfDocumentWriter(Document document)
        {
            Document = document;
        }

        #endregion

        #region Writers

        public PdfFormXObjectWriter AddFormXObject()
        {
            return new PdfFormXObjectWriter(Document);
        }

        public PdfImageXObjectWriter AddImageXObject()
        {
            return new PdfImageXObjectWriter(Document);
        }

        #endregion
    }
}
