/*
 * Serializable print-scaling options: a fit-to-page flag, fit counts for width and height, and a
 * scale factor. ValueEquals needs all four to match, with Scale compared by exact double equality.
 */
using System;

namespace Spreadsheet
{
    [Serializable]
    public class PrintScaleSettings
    {
        public bool FitToPage { get; set; }

        public uint FitToWidth { get; set; }

        public uint FitToHeight { get; set; }

        public double Scale { get; set; }

        public bool ValueEquals(object obj)
        {
            return obj is PrintScaleSettings otherPrintScaleSettings &&
                   otherPrintScaleSettings.FitToPage == FitToPage &&
                   otherPrintScaleSettings.FitToWidth == FitToWidth &&
                   otherPrintScaleSettings.FitToHeight == FitToHeight &&
                   otherPrintScaleSettings.Scale == Scale;
        }
    }
}
