using System;

namespace QuareFen.Wpf
{
    /// <summary>
    /// Tells whether the document that has been opened is a new, empty one.
    /// </summary>
    public class DocumentOpenedEventArgs : EventArgs
    {
        public bool IsOpenedAsNew { get; set; }
    }
}
