using System;

namespace GalreRex.Organizer.Storage.Interfaces
{
  /// <summary>
  /// Raised with the SubfoldersCache row id of each change.
  /// </summary>
  public interface IDbChangeObservable
  {
    event EventHandler<long> SubfoldersCountChanged;
  }

}
