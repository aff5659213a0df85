/*
 * Maps the cloud_storage table, held to one row whose Id is always 1, with Maximum and Size
 * values.
 */
using LinqToDB.Mapping;
using System;

namespace Synchronizer.Storage.Data
{
    [Table(Name = "cloud_storage")]
    public class DbCloudStorage
    {
        private const int id = 1;

        [Column(Name = "Id"), PrimaryKey]
        public int Id
        {
            get => id;
            set
            {
                if (value != id)
                {
                    throw new InvalidOperationException($"value should be: {id}");
                }
            }
        }

        [Column(Name = "maximum")]
        public long Maximum { get; set; }

        [Column(Name = "size")]
        public long Size { get; set; }
    }
}
