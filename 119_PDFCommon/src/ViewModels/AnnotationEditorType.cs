/*
 * Kinds of annotation editors, one for each family of annotation that can be edited.
 */
namespace PDFCommon.ViewModels
{
    public enum AnnotationEditorType
    {
        Generic,
        Note,
        Shape,
        Ellipse,
        FreeText,
        Highlight,
        FreeDraw,
        Line,
        Stamp,
        Attachment,
        Sound,
        TypeWriter,
        QuickSign,
        FillAndSignMark
    }
}
