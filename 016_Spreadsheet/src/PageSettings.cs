/*
 * Serializable page width and height; ValueEquals counts sizes as equal when each differs by less
 * than 0.0001, so 210.00005 matches 210.
 */
using System;

namespace Spreadsheet
{
    [Serializable]
    public class PageSettings
    {
        public double Width { get; set; }

        public double Height { get; set; }

        public bool ValueEquals(object obj)
        {
            return obj is PageSettings otherPageSettings &&
                   Math.Abs(otherPageSettings.Width - Width) < .0001 &&
                   Math.Abs(otherPageSettings.Height - Height) < .0001;
        }
    }
}
