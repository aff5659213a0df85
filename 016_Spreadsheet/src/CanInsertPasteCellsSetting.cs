/*
 * Serializable holder for the CanInsertPaste flag; ValueEquals is true only for another instance
 * of this type with the same flag.
 */
using System;

namespace Spreadsheet
{
    [Serializable]
    public class CanInsertPasteCellsSetting
    {
        public bool CanInsertPaste { get; set; }

        public bool ValueEquals(object obj)
        {
            return obj is CanInsertPasteCellsSetting otherCanInsertPasteCellsSetting &&
                   otherCanInsertPasteCellsSetting.CanInsertPaste == CanInsertPaste;
        }
    }
}
