/*
 * Maps a row of the "cache" table; Key is its primary key.
 */
using LinqToDB.Mapping;

namespace Synchronizer.Storage.Data;

[Table("cache")]
public class Cache
{
    [Column("Key"), PrimaryKey]
    public string Key { get; set; }

    [Column("Value")]
    public string Value { get; set; }
}
