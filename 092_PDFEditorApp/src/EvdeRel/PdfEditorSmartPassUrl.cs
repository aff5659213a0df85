/*
 * Supplies a fixed partner URL through ISmartPassUrl. The getter returns the same constant string
 * on every read.
 */
using MiraLor.Partners.EvdeRel;

namespace PDFEditorApp.EvdeRel
{
    internal class PdfEditorSmartPassUrl : ISmartPassUrl
    {
        public string Url
        {
            get
            {
                return "https://partner.example/app/";
            }
        }
    }
}
