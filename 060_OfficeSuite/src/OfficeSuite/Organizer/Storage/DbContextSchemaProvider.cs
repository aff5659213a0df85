/*
 * Returns the schema-to-file table that DatabaseDefinitions holds for a store type; a type with no
 * entry throws KeyNotFoundException.
 */
using System.Collections.Generic;
using OfficeSuite.Organizer.Storage.Enums;


namespace OfficeSuite.Organizer.Storage;

class DbContextSchemaProvider : IDbContextSchemaProvider
{
   #region Public Methods

   public IDictionary<string, string> GetSchemas(DbContextType contextType)
   {
      return DatabaseDefinitions.Databases[contextType];
   }

   #endregion Public Methods
}
