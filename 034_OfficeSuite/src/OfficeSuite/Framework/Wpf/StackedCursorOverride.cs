/*
 * Sets Mouse.OverrideCursor while an instance lives. A static stack lets Dispose restore the
 * previously pushed cursor, or clear the override when the stack is empty, so instances must be
 * disposed in reverse order of creation.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;

namespace OfficeSuite.Framework.Wpf;

public class StackedCursorOverride : IDisposable
{
    private static readonly Stack<Cursor> CursorStack;

    static StackedCursorOverride()
    {
        CursorStack = new Stack<Cursor>();
    }

    public StackedCursorOverride(Cursor cursor)
    {
        CursorStack.Push(cursor);
        Mouse.OverrideCursor = cursor;
    }

    public void Dispose()
    {
        var currentCursor = CursorStack.Pop();
        if (CursorStack.Count == 0)
        {
            Mouse.OverrideCursor = null;
        }
        else if (CursorStack.Count > 0 && CursorStack.Peek() != currentCursor)
        {
            Mouse.OverrideCursor = CursorStack.Peek();
        }
    }
}
