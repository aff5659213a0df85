/*
 * Holds the name of a function to insert, a popup-origin flag, and a Handled flag that starts
 * false.
 */
using Spreadsheet.Utils;

namespace Spreadsheet.EventSources
{
    internal class RequestInsertFunctionEventArgs
    {
        internal string Name { get; set; }
        internal bool SentByPopup { get; set; }
        internal bool Handled { get; set; } = false;
    }
}
