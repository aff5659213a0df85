/*
 * Event data that carries one integer result in a settable property.
 */
using System;

namespace Spreadsheet.EventSources
{
    public class AsyncTaskFinishedEventArgs : EventArgs
    {
        public int result { get; set; }
    }
}
