/*
 * Maps the recent_file table, one row per cloud file key, recording when an entry occurred, its
 * status, relative path, size and sharing state.
 */
using LinqToDB.Mapping;
using System;
using Synchronizer.Storage.Enumerations;

namespace Synchronizer.Storage.Data
{
    [Table(Name = "recent_file")]
    public class DbRecentFile
    {
        [Column(Name = "CloudFileKey"), PrimaryKey]
        public string CloudFileKey { get; set; }

        [Column(Name = "Occurred")]
        public DateTime Occurred { get; set; }

        /// <summary>
        /// NotNull marks the column as non-nullable for LinqToDB.
        /// </summary>
        [Column(Name = "IsDirectory")]
        [NotNull]
        public bool IsDirectory { get; set; }

        [Column(Name = "Status")]
        public RecentStatus Status { get; set; }

        [Column(Name = "RelativePath")]
        public string RelativePath { get; set; }

        [Column(Name = "Size")]
        public long Size { get; set; }

        [Column(Name = "IsShared")] 
        public bool IsShared { get; set; }

        /// <summary>
        /// String columns here carry no NotNull, so the mapper treats them as nullable.
        /// </summary>
        [Column(Name = "SharedLink")] 
        public string SharedLink { get; set; }
    }

}
