/*
 * Describes one border line choice by its weight and style, with two values derived from them.
 */
using ExcelLibInterop;

namespace Spreadsheet.ViewModels.Dialogs
{
    public class LineStyleItem
    {
        public EBorderWeight LineWeight { get; set; }

        public EBorderStyle LineStyle { get; set; }

        /// <summary>
        /// A weight value of 2 and a style value of 1 give 201.
        /// </summary>
        public int LineStyleWeight => (int)LineWeight * 100 + (int)LineStyle;

        public string AutomationId => "LineStyle" + LineStyle.ToString().Replace("sbs", "") + LineWeight.ToString().Replace("sbw", "") + "Item";
    }
}
