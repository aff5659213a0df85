/*
 * Convenience overloads that fill in defaults and forward to the full forms: the rich-text Replace
 * passes a null distributeTableIndex, the string Replace passes false and Format passes true.
 */
namespace PDF
{
    public partial class VariableTextBlock : BlockLayoutElement
    {
        public int Replace(int offset, int length, RichTextElement richText)
        {
            int? distributeTableIndex = null;
            return Replace(offset, length, richText, distributeTableIndex);
        }

        public int Replace(int offset, int length, string replacement)
        {
            return Replace(offset, length, replacement, false);
        }

        public void Format(int offset, int length, RichTextStyle style)
        {
            Format(offset, length, style, true);
        }
    }
}
