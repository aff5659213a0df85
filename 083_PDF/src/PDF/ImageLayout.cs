namespace PDF
{
    public class ImageLayout : XObjectLayout
    {
        /// <summary>
        /// Reinterprets the same native element as an image layout.
        /// </summary>
        internal unsafe CPdfImageLayout* PdfImageLayout
        {
            get { return (CPdfImageLayout*) PdfLayoutElement; }
        }
    }
}
