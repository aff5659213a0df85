using System;
using System.Collections.Generic;

namespace QuareFen;

/// <summary>
/// Disposes the items it was given once, the last added first.
/// </summary>
public sealed class ReverseOrderDisposables : IDisposable
{
    private readonly List<IDisposable> items = new List<IDisposable>();

    public void Add(IDisposable item)
    {
        lock (items)
        {
            items.Add(item);
        }
    }

    public void Dispose()
    {
        IDisposable[] toDispose;
        lock (items)
        {
            toDispose = items.ToArray();
            items.Clear();
        }

        for (int i = toDispose.Length - 1; i >= 0; i--)
        {
            toDispose[i].Dispose();
        }
    }
}
