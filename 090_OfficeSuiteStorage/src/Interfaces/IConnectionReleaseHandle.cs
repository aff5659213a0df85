/*
 * Disposable holder that exposes a database connection; IDbConnectionPool.GetConnectionHandle
 * returns it.
 */
using System;
using System.Data;

namespace OfficeSuite.Storage.Interfaces
{
    public interface IConnectionReleaseHandle : IDisposable
    {
        IDbConnection Connection { get; }
    }
}
