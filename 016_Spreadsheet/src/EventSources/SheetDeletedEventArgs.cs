/*
 * Holds the index of a deleted sheet in a public field.
 */
namespace Spreadsheet.EventSources
{
    public class SheetDeletedEventArgs
    {
        public int DeletedSheetIndex;

        public SheetDeletedEventArgs()
        {

        }
    }
}
