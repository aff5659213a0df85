using System.Collections.Generic;
using OfficeSuite.Storage.Data;

namespace OfficeSuite.Storage.Interfaces
{
    /// <summary>
    /// Takes mappings of any entity type through the non-generic EntityMapping base.
    /// </summary>
    public interface IEntityMapCollection
    {
        /// <summary>
        /// Add new mapping to context
        /// </summary>
        void Add(EntityMapping mapping);

        /// <summary>
        /// Add new mapping to context
        /// </summary>
        void AddRange(IEnumerable<EntityMapping> mappings);
    }
}
