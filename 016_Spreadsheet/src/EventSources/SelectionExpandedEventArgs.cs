/*
 * Wraps the TableSelection given to the constructor; the Selection property can still be
 * reassigned afterwards.
 */
namespace Spreadsheet.EventSources
{
    using ExcelLibInterop;

    internal class SelectionExpandedEventArgs
    {
        internal TableSelection Selection { get; set; }
        public SelectionExpandedEventArgs(TableSelection sel)
        {
            Selection = sel;
        }
    }
}
