/*
 * Holds disposables added through Add; both Add and Dispose forward to one private
 * ReverseOrderDisposables instance that this class owns.
 */
using System;
using QuareFen;

namespace OfficeSuite;

public sealed class ApplicationShutDownDisposables : IDisposable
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
