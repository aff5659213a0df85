/*
 * Exposes a native text block through the layout-group chain, reusing the base element pointer.
 */
namespace PDF
{
    public class TextBlock : LayoutGroup
    {
        internal unsafe TextBlock(CPdfTextBlock* layout)
            : base((CPdfLayoutGroup*)layout)
        {
        }

        // return pointer to unmanaged object
        internal unsafe CPdfTextBlock* PdfTextBlock
        {
            get
            {
                // Valid because the constructor stored this same pointer, cast up through the
                // group type.
                return (CPdfTextBlock*)PdfLayoutElement;
            }
        }
      
        private unsafe void DumpContent(sbyte* message)
        {
        }
    }
}
