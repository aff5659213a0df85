/*
 * Base database context that also reports which context type it serves.
 */
using GalreRex.Organizer.Storage.Enums;
using GalreRex.Storage.Data;
using GalreRex.Storage.Interfaces;

namespace GalreRex.Organizer.Storage
{

  public abstract class OrganizerDbContext : BaseDbContext
  {
    /// <summary>
    /// Lets callers choose per-type behaviour, such as which schemas to attach.
    /// </summary>
    public abstract DbContextType ContextType { get; }

    public OrganizerDbContext(IConnectionReleaseHandle connectionHandle, IEntityMapProvider entityMapProvider)
      : base(connectionHandle, entityMapProvider)
    {
    }

  }

}
