/*
 * Returns a string-to-string map of schemas for a given store kind.
 */
using System.Collections.Generic;
using OfficeSuite.Organizer.Storage.Enums;

namespace OfficeSuite.Organizer.Storage
{
    public interface IDbContextSchemaProvider
    {
        IDictionary<string, string> GetSchemas(DbContextType contextType);
    }
}
