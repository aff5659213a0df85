using ExcelLibInterop;

namespace Spreadsheet.EventSources
{
    class FiltersUIRequestedEventArgs
    {
        internal CellAddress cell;
        internal System.Windows.Point pos;

        public FiltersUIRequestedEventArgs(System.Windows.Point pos, CellAddress cell)
        {
            this.pos = pos;
            this.cell = cell;
        }
    }
}
