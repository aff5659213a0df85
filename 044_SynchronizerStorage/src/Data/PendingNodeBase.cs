/*
 * Holds the name and error-resolved columns shared by both pending node tables.
 */
using LinqToDB.Mapping;

namespace Synchronizer.Storage.Data
{
    public class PendingNodeBase
    {
        [Column(Name = "IsErrorResolved")]
        public bool IsErrorResolved { get; set; }

        [Column(Name = "Name")]
        public string Name { get; set; }
    }
}
