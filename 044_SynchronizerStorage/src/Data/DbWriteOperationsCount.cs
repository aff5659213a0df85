/*
 * Maps write_operations_count: a long counter stored under an integer Id that callers set freely.
 */
using LinqToDB.Mapping;

namespace Synchronizer.Storage.Data
{
    [Table(Name = "write_operations_count")]
    public class DbWriteOperationsCount
    {
        [Column(Name = "Id"), PrimaryKey]
        public int Id { get; set; }

        [Column(Name = "WriteOperationsCount")]
        public long WriteOperationsCount { get; set; }
    }
}
