/*
 * Layout element backed by a native layout block, passed to the base as an element pointer.
 */
namespace PDF
{
    public class BlockLayoutElement : LayoutElement
    {
        internal unsafe BlockLayoutElement(CPdfLayoutBlock* block) : base((CPdfLayoutElement*) block) {}
    }
}
