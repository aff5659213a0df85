/*
 * Holds disposables added through Add; both Add and Dispose forward to its own private
 * ReverseOrderDisposables instance.
 */
using System;
using QuareFen;

namespace OfficeSuite;

public sealed class CriticalDisposables : IDisposable
{
    private readonly ReverseOrderDisposables disposables = new ReverseOrderDisposables();

    public void Add(IDisposable item)
    {
        disposables.Add(item);
    }

    public void Dispose()
    {
        disposables.Dispose();
    }
}
