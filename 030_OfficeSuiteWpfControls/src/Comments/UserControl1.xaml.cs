/*
 * Event arguments carrying a single boolean result in Value.
 */
using System;

namespace OfficeSuite.Wpf.Controls.Comments
{
    public class BoolResultEventArgs : EventArgs
    {
        public bool Value { get; set; }
    }
}
