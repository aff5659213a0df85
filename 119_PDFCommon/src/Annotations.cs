/*
 * Declares two annotation enums: the internal FreeTextType, which lists free-text kinds, and the
 * flag enum Annotation, which gives each annotation or form-field tool its own bit so that several
 * tools can be held in one value.
 */
namespace PDFCommon
{
    internal enum FreeTextType
    {
        Date,
        Text,
        Callout,
        TypeWriter
    }

    [System.Flags]
    public enum Annotation
    {
        None = 0,

        CheckMark = 1 << 0,
        XMark = 1 << 1,
        FreeType = 1 << 2,
        FreeDraw = 1 << 3,
        Line = 1 << 4,
        Rectangle = 1 << 5,
        Ellipse = 1 << 6,
        Comment = 1 << 7,
        TextBox = 1 << 8,
        AttachFile = 1 << 9,
        AddDate = 1 << 10,
        Stamp = 1 << 11,
        QuickSign = 1 << 12,
        FreeDrawEmbeded = 1 << 13,
        Link = 1 << 14,
        DigitalSignature = 1 << 15,
        HighlightArea = 1 << 16,
        TextFormField = 1 << 17,
        CheckBoxForm = 1 << 18,
        RadioButtonForm = 1 << 19,
        PushButtonForm = 1 << 20,
        DropdownForm = 1 << 21,
        ListboxForm = 1 << 22,
        SignatureForm = 1 << 23,
        Shape = Rectangle | Ellipse | Line | FreeDraw
    }
}
