/*
 * Page label styles, each stored as the character code of its PDF style letter.
 */
namespace PDFCommon.ViewModels
{
    public enum LabelFormats
    {
        None = 0,
        Decimal = 'D',
        LowercaseLetter = 'a',
        UppercaseLetter = 'A',
        LowercaseRoman = 'r',
        UppercaseRoman = 'R'
    }
}
