/*
 * Key/value entity that also carries an integer entity identifier.
 */
using OfficeSuite.Storage.Data;

namespace OfficeSuite.Organizer.Storage.Entities
{

  public abstract class DbEntityMetadata : KeyValueDbEntity
  {

    public int EntityId { get; set; }

  }

}
