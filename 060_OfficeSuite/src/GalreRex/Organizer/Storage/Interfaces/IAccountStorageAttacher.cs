using System;
using GalreRex.Organizer.Common.Data;
using GalreRex.Organizer.Storage.Enums;
using GalreRex.Storage.Data;

namespace GalreRex.Organizer.Storage.Interfaces
{
  /// <summary>
  /// Attaches an account's databases for a context type; the returned handle detaches them.
  /// </summary>
  public interface IAccountStorageAttacher
  {
    IDisposable Attach(Account account, DbContextType dbContextType, IDbQueryExecutor dbQueryExecutor);
  }
}
