using System.Diagnostics.CodeAnalysis;

namespace PDFCommon
{
    /// <summary>
    /// Flags; EmbedInPageRepeat combines embedding with repeated insertion.
    /// </summary>
    public enum InsertAnnotationMode
    {
        Undefined = 0,

        // Annotation is added into document after insertion.
        Immediately = 1 << 0,

        // Annotation is embedded into document page after insertion. It is no more annotation.
        // One click ON - one embedded annotation.
        EmbedInPage = 1 << 1,

        // Repeat command while click
        Repeat = 1 << 2,

        // Mixed flag of EmbedInPageRepeat and Repeat. It means that annotation is embedded into document
        // after insertion bu drawing does not stop while mouse is holding down.
        EmbedInPageRepeat = EmbedInPage | Repeat
    }
}
