/*
 * Maps the settings table as string key-value pairs, one row per key.
 */
using LinqToDB.Mapping;

namespace Synchronizer.Storage.Data
{
    [Table(Name = "settings")]
    public class Setting
    {
        [Column(Name = "Key"), PrimaryKey]
        public string Key { get; set; }

        [Column(Name = "Value")]
        public string Value { get; set; }
    }
}
