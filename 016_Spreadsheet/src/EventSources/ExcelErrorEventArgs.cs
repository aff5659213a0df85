/*
 * Event data holding a title and a message for an error notice.
 */
using System;

namespace Spreadsheet.EventSources
{
    class ExcelErrorEventArgs : EventArgs
    {
        internal string Message { get; set; }
        internal string Title { get; set; }
    }
}
