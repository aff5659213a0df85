using System;

namespace Spreadsheet.EventSources
{
    /// <summary>
    /// Carries a flag, such as whether the selection was resized or whether headers need redrawing.
    /// </summary>
    public class BooleanEventArgs : EventArgs
    {
        internal bool Value;

        internal BooleanEventArgs(bool val)
        {
            Value = val;
        }
    }
}
