/*
 * Serializable holder for one Show flag; ValueEquals matches only another instance of this type
 * with an equal flag.
 */
using System;

namespace Spreadsheet
{
    [Serializable]
    public class ShowFocusCellSettings
    {
        public bool Show { get; set; }

        public bool ValueEquals(object obj)
        {
            return obj is ShowFocusCellSettings otherShowFocusCellSettings &&
                   otherShowFocusCellSettings.Show == Show;
        }
    }
}
