/*
 * Row of selective_sync_directory: a directory key and whether it is selected.
 */
using LinqToDB.Mapping;

namespace Synchronizer.Storage.Data;

[Table(Name = "selective_sync_directory")]
public class SelectiveSyncDirectory
{
    [Column(Name = "Key"), PrimaryKey]
    public string Key { get; set; }

    [Column(Name = "IsSelected")]
    public bool IsSelected { get; set; }
}
