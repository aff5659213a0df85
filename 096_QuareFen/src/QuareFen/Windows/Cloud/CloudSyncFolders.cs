using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Microsoft.Win32;
using Microsoft.Data.Sqlite;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Windows.Registries;

namespace QuareFen.Windows.Cloud;

/// <summary>
/// Locates the sync root folder of each cloud service client the app can sync
/// with.
/// </summary>
/// <remarks>
/// <para>
/// Every client is asked in its own way because none of them offers a single
/// standard API for it: OneDrive publishes a registry value, Dropbox and
/// MyWorkDrive keep small JSON files up to date and Google Drive keeps an
/// embedded SQLite database. Box Drive and Yandex.Disk are looked up through
/// the existing product registry helpers.
/// </para>
/// <para>
/// None of these files is ever created or written — only read — and a
/// failure on one client is treated as if that client were not installed.
/// </para>
/// </remarks>
public static class CloudSyncFolders
{
    /// <summary>
    /// The <c>sync_config.db</c> file name Google Drive for desktop keeps its
    /// settings in.
    /// </summary>
    const string GoogleDriveSyncDatabaseName = "sync_config.db";

    /// <summary>
    /// Detects every cloud service client that is installed and has a sync
    /// folder.
    /// </summary>
    /// <param name="logger">
    /// Reports a failure of reading Google Drive's settings.
    /// </param>
    /// <remarks>
    /// Detection is per client, so the other services keep being reported no
    /// matter what is going on with one of them.
    /// </remarks>
    public static IReadOnlyList<CloudSyncFolder> Find(ILogger logger)
    {
        // Each probe swallows its own failure and yields null, so building this array never throws
        // and one broken client cannot hide the others.
        var candidates = new (CloudSyncService Service, string? Path)[]
        {
            (CloudSyncService.OneDrive, OneDrive()),
            (CloudSyncService.GoogleDrive, GoogleDrive(logger)),
            (CloudSyncService.Dropbox, Dropbox()),
            (CloudSyncService.BoxDrive, BoxDrive()),
            (CloudSyncService.YandexDisk, YandexDisk()),
        };

        // The order of the result is fixed: the five single-root services in array order, then one
        // entry per existing MyWorkDrive drive letter, so MyWorkDrive can add zero or several
        // entries.
        return
        [
            .. candidates
                .Where(candidate => candidate.Path is not null)
                .Select(candidate => new CloudSyncFolder(candidate.Service, candidate.Path!)),
            .. MyWorkDriveRoots()
                .Select(ExistingFolder)
                .OfType<string>()
                .Select(root => new CloudSyncFolder(CloudSyncService.MyWorkDrive, root)),
        ];
    }

    /// <summary>
    /// The OneDrive sync root, or <c>null</c> when OneDrive is not installed or
    /// its folder does not exist.
    /// </summary>
    /// <remarks>
    /// The OneDrive client and the legacy SkyDrive ones each keep their sync
    /// root in a <c>UserFolder</c> string value of their own.
    /// </remarks>
    public static string? OneDrive()
    {
        // The legacy SkyDrive keys come before the OneDrive key, so when several hold an existing
        // folder the first match in this order wins.
        string[] roots =
        [
            @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\SkyDrive",
            @"HKEY_CURRENT_USER\Software\Microsoft\SkyDrive",
            @"HKEY_CURRENT_USER\Software\Microsoft\OneDrive"
        ];
        try
        {
            // Registry.GetValue returns null when the key or value is missing, which
            // ExistingFolder turns into null, so the next key is tried.
            return roots
                .Select(key => ExistingFolder(Registry.GetValue(key, "UserFolder", null)?.ToString()))
                .FirstOrDefault(folder => folder is not null);
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// The Dropbox sync root, or <c>null</c> when Dropbox is not installed.
    /// </summary>
    /// <remarks>
    /// The client keeps its sync root in <c>info.json</c>, under
    /// <c>personal</c> or, for Dropbox Business, <c>business</c>. The roaming
    /// and local application data locations are both checked.
    /// </remarks>
    public static string? Dropbox()
    {
        // Roaming application data is checked before local; only the first info.json that exists
        // is read, even if it names no usable folder.
        string[] candidates =
        [
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), @"Dropbox\info.json"),
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"Dropbox\info.json"),
        ];
        try
        {
            // If the chosen file states no root or a folder that is gone, the other location is
            // not tried.
            string? info = candidates.FirstOrDefault(File.Exists);
            return info is null ? null : ExistingFolder(DropboxRootFrom(File.ReadAllText(info)));
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// The Google Drive sync root, or <c>null</c> when Google Drive is not
    /// installed or could not be read.
    /// </summary>
    /// <param name="logger">Reports a failure of reading the settings.</param>
    /// <remarks>
    /// Drive for desktop keeps its settings in a SQLite database under the
    /// local application data folder. The database is opened read-only. A
    /// database that is not there or that has no sync root value is treated
    /// exactly like a client that has none.
    /// </remarks>
    public static string? GoogleDrive(ILogger logger)
    {
        return GoogleDrive(logger, Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData));
    }

    /// <param name="localAppData">The local application data folder to look in.</param>
    internal static string? GoogleDrive(ILogger logger, string localAppData)
    {
        try
        {
            // The database directly under Google\Drive is preferred over the one under
            // user_default.
            var database = new[]
                {
                    @"Google\Drive\sync_config.db",
                    $@"Google\Drive\user_default\{GoogleDriveSyncDatabaseName}",
                }
                .Select(relative => Path.Combine(localAppData, relative))
                .FirstOrDefault(File.Exists);
            if (database is null)
            {
                return null;
            }

            // Read-only mode keeps Drive's database from being created or modified; with pooling
            // off, disposing the connection really closes the file, so no handle is left on
            // Drive's database.
            using var connection = new SqliteConnection(new SqliteConnectionStringBuilder
            {
                DataSource = database,
                Mode = SqliteOpenMode.ReadOnly,
                Pooling = false,
            }.ToString());
            using var command = connection.CreateCommand();
            // Only the first matching row is read; no row gives a null scalar and so a null path.
            command.CommandText = "select data_value from data where entry_key='local_sync_root_path'";
            connection.Open();
            string? path = command.ExecuteScalar()?.ToString();

            // Drive may keep the root as an extended-length Windows path.
            if (path is not null && path.StartsWith(@"\\?\", StringComparison.Ordinal))
            {
                // Drops the four-character \\?\ prefix, so that \\?\C:\Users\x\Google Drive
                // becomes C:\Users\x\Google Drive before the existence check.
                path = path[4..];
            }
            return ExistingFolder(path);
        }
        catch (Exception exception)
        {
            // Only Google Drive logs its failure; the other probes return null silently.
            logger.LogWarn("Reading Google Drive's sync folder failed.", exception);
            return null;
        }
    }

    /// <summary>
    /// The Box Drive sync root, or <c>null</c> when Box Drive is not installed.
    /// </summary>
    /// <remarks>
    /// The default <c>Box</c> folder under the user profile is checked first;
    /// a custom location recorded in the registry is the fallback.
    /// </remarks>
    public static string? BoxDrive()
    {
        try
        {
            // The custom location is read only when the default Box folder under the profile does
            // not exist, and a Box subfolder is appended to it as well.
            string? builtInRoot =
                ExistingFolder(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "Box"))
                ?? (ProductRegistries.TryGetCustomBoxLocation(out string customLocation)
                    ? ExistingFolder(Path.Combine(customLocation, "Box"))
                    : null);
            return builtInRoot;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// The Yandex.Disk sync root, or <c>null</c> when the client is not
    /// installed.
    /// </summary>
    public static string? YandexDisk()
    {
        try
        {
            return ProductRegistries.TryReadYandexDiskRootLocation(out string root)
                ? ExistingFolder(root)
                : null;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// The drive letters of the MyWorkDrive mapped drives on this machine.
    /// </summary>
    /// <remarks>
    /// MyWorkDrive lists its mapped drives in <c>MountingPointsInfo.json</c>
    /// under the roaming application data folder.
    /// </remarks>
    public static IReadOnlyList<string> MyWorkDriveRoots()
    {
        try
        {
            var info = Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                @"WanPath\MountingPointsInfo.json");
            // An unreadable file gives an empty list rather than an exception, matching the other
            // probes.
            return File.Exists(info)
                ? MyWorkDriveRootsFrom(File.ReadAllText(info))
                : Array.Empty<string>();
        }
        catch (Exception)
        {
            return Array.Empty<string>();
        }
    }

    /// <summary>
    /// The Dropbox sync root as stated by a Dropbox <c>info.json</c> file's
    /// contents, or <c>null</c> when the file does not state one.
    /// </summary>
    /// <remarks>
    /// The <c>personal</c> account is preferred over <c>business</c>.
    /// </remarks>
    public static string? DropboxRootFrom(string json)
    {
        try
        {
            using var document = JsonDocument.Parse(json);
            if (document.RootElement.ValueKind != JsonValueKind.Object)
            {
                return null;
            }

            // Property names match case-insensitively, and business is used only when personal is
            // absent altogether, not when personal lacks a path.
            var account = TryGetProperty(document.RootElement, "personal")
                          ?? TryGetProperty(document.RootElement, "business");
            // A path that is not a JSON string makes GetString throw InvalidOperationException,
            // which the catch turns into null.
            return account is { ValueKind: JsonValueKind.Object } account_element
                ? TryGetProperty(account_element, "path")?.GetString()
                : null;
        }
        catch (Exception exception) when (exception is JsonException or InvalidOperationException)
        {
            return null;
        }
    }

    /// <inheritdoc cref="MyWorkDriveRoots"/>
    /// <remarks>
    /// Expects the contents of MyWorkDrive's <c>MountingPointsInfo.json</c>
    /// file.
    /// </remarks>
    public static IReadOnlyList<string> MyWorkDriveRootsFrom(string json)
    {
        try
        {
            using var document = JsonDocument.Parse(json);
            if (document.RootElement.ValueKind != JsonValueKind.Array)
            {
                return Array.Empty<string>();
            }

            // Entries that are not objects, or whose DriveLetter is missing or not a string, are
            // skipped rather than failing the whole list; letters are returned as written, and
            // ExistingFolder in Find drops those that do not exist.
            return document.RootElement
                .EnumerateArray()
                .Where(drive => drive.ValueKind == JsonValueKind.Object)
                .Select(drive => TryGetProperty(drive, "DriveLetter"))
                .Where(letter => letter is { ValueKind: JsonValueKind.String })
                .Select(letter => letter!.Value.GetString()!)
                .ToList();
        }
        catch (JsonException)
        {
            return Array.Empty<string>();
        }
    }

    /// <summary>
    /// The path when it is set and actually exists as a folder on this
    /// machine, otherwise <c>null</c>.
    /// </summary>
    static string? ExistingFolder(string? path) =>
        path is not null && Directory.Exists(path) ? path : null;

    /// <summary>
    /// The named property of a JSON object, or <c>null</c> when there is none.
    /// </summary>
    static JsonElement? TryGetProperty(JsonElement element, string name)
    {
        // The first property whose name matches, ignoring case, wins when a name occurs more than
        // once; EnumerateObject throws InvalidOperationException for a non-object element.
        foreach (var property in element.EnumerateObject())
        {
            if (property.Name.Equals(name, StringComparison.OrdinalIgnoreCase))
            {
                return property.Value;
            }
        }

        return null;
    }
}
