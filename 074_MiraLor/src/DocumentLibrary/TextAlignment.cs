/*
 * Horizontal text alignments 0–6 in declaration order, with INVALID at -1.
 */
namespace DocumentLibrary
{
    public enum TextAlignment
    {
        INVALID = -1,
        LEFT,
        CENTER,
        RIGHT,
        JUSTIFY,
        ALIGN_DISTRIBUTED,
        ALIGN_THAIDISTRIBUTED,
        ALIGN_JUSTIFYLOW
    }
}
