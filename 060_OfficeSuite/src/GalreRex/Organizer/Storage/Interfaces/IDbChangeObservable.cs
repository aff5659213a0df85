/*
 * Exposes notification of subfolder-count changes, carrying a row id.
 */
using System;

namespace OfficeSuite.Organizer.Storage.Interfaces
{
  public interface IDbChangeObservable
  {
    event EventHandler<long> SubfoldersCountChanged;
  }

}
