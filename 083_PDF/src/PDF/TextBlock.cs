namespace PDF
{
    public class TextBlock : LayoutGroup
    {
        // return pointer to unmanaged object
        internal unsafe CPdfTextBlock* PdfTextBlock
        {
            get
            {
                // Valid because a text block is created from a native text block, whose
                // layout-element base shares the same address.
                return (CPdfTextBlock*)PdfLayoutElement;
            }
        }
      
        private unsafe void DumpContent(sbyte* message)
        {
        }
    }
}
