/*
 * Bit flags for annotation and form-field kinds. Each member is a distinct power of two, so values
 * combine with bitwise OR and are tested with AND.
 */
using System;

namespace PDFCommon
{
    [Flags]
    public enum Annotation
    {
        None = 0,
        CheckMark = 1,
        XMark = 2,
        FreeType = 4,
        FreeDraw = 8,
        Line = 16,
        Rectangle = 32,
        Ellipse = 64,
        Comment = 128,
        TextBox = 256,
        AttachFile = 512,
        AddDate = 1024,
        Stamp = 2048,
        QuickSign = 4096,
        FreeDrawEmbeded = 8192,
        Link = 16384,
        DigitalSignature = 32768,
        HighlightArea = 65536,
        TextFormField = 131072,
        CheckBoxForm = 262144,
        RadioButtonForm = 524288,
        PushButtonForm = 1048576,
        DropdownForm = 2097152,
        ListboxForm = 4194304,
        SignatureForm = 8388608,
        /// <summary>
        /// Shape groups the four drawing kinds (8|16|32|64 = 120), so a bitwise test against it
        /// matches any of them.
        /// </summary>
        Shape = FreeDraw | Line | Rectangle | Ellipse
    }
}
