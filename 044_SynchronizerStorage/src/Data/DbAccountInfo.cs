/*
 * Maps the account_info table, kept to a single row by a fixed key.
 */
using LinqToDB.Mapping;
using System;

namespace Synchronizer.Storage.Data
{
    [Table(Name = "account_info")]
    public class DbAccountInfo
    {
        private const int id = 1;

        [Column(Name = "Id"), PrimaryKey]
        public int Id
        {
            get => id;
            // Accepts only 1, so the mapper can assign the stored key; any other value throws
            // InvalidOperationException.
            set
            {
                if (value != id)
                {
                    throw new InvalidOperationException($"value should be: {id}");
                }
            }
        }

        [Column(Name = "Account")]
        public string Account { get; set; }

        [Column(Name = "Path")]
        public string Path { get; set; }

        [Column(Name = "IndexNode")]
        public long IndexNode { get; set; }
    }
}
