using PDF;

namespace PDFCommon.Enums
{
    /// <summary>
    /// Values are the characters for the ZapfDingbats glyph drawn as a check box or radio button
    /// mark.
    /// </summary>
    public enum ButtonCaption
    {
        Undefined = 0,

        /// <summary>
        /// Enum Value for  ZapfDingbats Symbol "3"
        /// </summary>
        Check = '3',

        /// <summary>
        /// Enum Value for  ZapfDingbats Symbol "l"
        /// </summary>
        Circle = 'l',

        /// <summary>
        /// Enum Value for  ZapfDingbats Symbol "8"
        /// </summary>
        Cross = '8',

        /// <summary>
        /// Enum Value for  ZapfDingbats Symbol "u"
        /// </summary>
        Diamond = 'u',

        /// <summary>
        /// Enum Value for  ZapfDingbats Symbol "n"
        /// </summary>
        Square = 'n',

        /// <summary>
        /// Enum Value for  ZapfDingbats Symbol "H"
        /// </summary>
        Star = 'H',
    }
}
