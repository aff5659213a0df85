/*
 * Chart preview options in nullable properties, so any option can be left unset; unlike its
 * neighbours this type does not derive from EventArgs.
 */
using ExcelLibInterop;

namespace Spreadsheet.EventSources
{
    class ChartPreviewEventArgs
    {
        public uint? LayoutIndex { get; set; }
        public int? StyleId { get; set; }
        public uint? ColorIndex { get; set; }
        public DocumentLibrary.InsertType? ChartType { get; set; }
    }
}
