/*
 * Serializable holder for a focus-cell color stored as a raw uint; ValueEquals compares that
 * number exactly.
 */
using System;
using System.Drawing;

namespace Spreadsheet
{
    [Serializable]
    public class FocusCellColorSettings
    {
        public uint Color { get; set; }

        public bool ValueEquals(object obj)
        {
            return obj is FocusCellColorSettings otherFocusCellColorSettings &&
                   otherFocusCellColorSettings.Color.Equals(Color);
        }
    }
}
