/*
 * Layout root for a form; PdfFormLayoutRoot reinterprets the base element's native pointer as a
 * form layout root.
 */
namespace PDF
{
    public partial class FormLayoutRoot : LayoutRoot
    {
        internal unsafe FormLayoutRoot(CPdfFormLayoutRoot* layout)
            : base((CPdfLayoutRoot*)layout)
        {
        }

        private Document mDocument;

        internal unsafe CPdfFormLayoutRoot* PdfFormLayoutRoot
        {
            get { return (CPdfFormLayoutRoot*) PdfLayoutElement; }
        }
    }
}
