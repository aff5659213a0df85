/*
 * Maps a row of the cloud_recent_file table, one per recent cloud file keyed by Key, holding its
 * account, name, date, RecentStatus, parent directory name, sharing flags and link, owner and
 * category.
 */
using System;
using LinqToDB.Mapping;
using Synchronizer.Storage.Enumerations;

namespace Synchronizer.Storage.Data;

[Table("cloud_recent_file")]
public class DbCloudRecentFile
{
    /// <summary>
    /// Key is the only primary key, so the InsertOrReplace and Update calls in RecentRepository
    /// match rows by it.
    /// </summary>
    [PrimaryKey]
    [Column(Name = "Key")]
    public string Key { get; set; }

    [Column(Name = "Account")]
    public string Account { get; set; }

    [Column(Name = "Name")]
    public string Name { get; set; }

    [Column(Name = "Date")]
    public DateTime Date { get; set; }

    [Column(Name = "Status")]
    public RecentStatus Status { get; set; }

    [Column(Name = "ParentDirName")]
    public string ParentDirName { get; set; }

    [Column(Name = "PubliclyShared")]
    public bool PubliclyShared { get; set; }

    [Column(Name = "SharedLink")]
    public string SharedLink { get; set; }

    [Column(Name = "OwnerName")]
    public string OwnerName { get; set; }

    [Column(Name = "Category")]
    public string Category { get; set; }

    [Column(Name = "IsShared")]
    public bool IsShared { get; set; }
}
