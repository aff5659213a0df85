using System;

namespace Spreadsheet.EventSources
{
    /// <summary>
    /// Carries an int payload, such as the index of a renamed sheet.
    /// </summary>
    public class IntEventArgs : EventArgs
    {
        internal int Value;

        internal IntEventArgs(int val)
        {
            Value = val;
        }
    }
}
