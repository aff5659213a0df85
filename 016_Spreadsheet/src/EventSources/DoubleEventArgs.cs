/*
 * Event data carrying one double value, visible only inside this assembly.
 */
using System;

namespace Spreadsheet.EventSources
{
    class DoubleEventArgs : EventArgs
    {
        internal double Value { get; set; }
    }
}
