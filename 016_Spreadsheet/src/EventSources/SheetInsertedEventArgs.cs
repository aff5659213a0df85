/*
 * Event arguments holding an inserted sheet's index, assigned after construction.
 */
using System;

namespace Spreadsheet.EventSources
{
    public class SheetInsertedEventArgs : EventArgs
    {
        public int InsertedSheetIndex;

        public SheetInsertedEventArgs()
        {

        }
    }
}
