/*
 * Maps a row of the cloud_directory table keyed by Key, carrying a ParentKey, a Name and nullable
 * Size and WriteOperationTimestamp values.
 */
using LinqToDB.Mapping;

namespace Synchronizer.Storage.Data;

[Table("cloud_directory")]
public class CloudDirectory
{
    [Column("Key"), PrimaryKey]
    public string Key { get; set; }

    [Column("ParentKey")]
    public string ParentKey { get; set; }

    [Column("Name")]
    public string Name { get; set; }

    [Column("Size")]
    public long? Size { get; set; }

    [Column("WriteOperationTimestamp")]
    public long? WriteOperationTimestamp { get; set; }
}
