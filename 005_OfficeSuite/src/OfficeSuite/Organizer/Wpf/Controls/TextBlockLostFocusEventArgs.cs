using System;
using System.Windows.Documents;

namespace OfficeSuite.Organizer.Wpf.Controls;

/// <summary>
/// Immutable event data holding a TextPointer and a LogicalDirection, both fixed at construction.
/// </summary>
public class TextBlockLostFocusEventArgs : EventArgs
{
    public TextBlockLostFocusEventArgs(TextPointer lastPosition, LogicalDirection direction)
    {
        this.LastPosition = lastPosition;
        this.Direction = direction;
    }


    public TextPointer LastPosition { get; }

    public LogicalDirection Direction { get; }
}
