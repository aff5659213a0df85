/*
 * Contract for attaching an account's database files to a connection.
 */
using System;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Storage.Enums;
using OfficeSuite.Storage.Data;

namespace OfficeSuite.Organizer.Storage.Interfaces
{
  public interface IAccountStorageAttacher
  {
    /// <summary>
    /// Disposing the returned object undoes the attach.
    /// </summary>
    IDisposable Attach(Account account, DbContextType dbContextType, IDbQueryExecutor dbQueryExecutor);
  }
}
