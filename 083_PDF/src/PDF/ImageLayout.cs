/*
 * XObject layout for an image; PdfImageLayout reinterprets the shared native element pointer as an
 * image layout.
 */
namespace PDF
{
    public partial class ImageLayout : XObjectLayout
    {
        internal unsafe ImageLayout(CPdfImageLayout* layout)
            : base((CPdfXObjectLayout*)layout)
        {
        }

        internal unsafe CPdfImageLayout* PdfImageLayout
        {
            get { return (CPdfImageLayout*) PdfLayoutElement; }
        }
    }
}
