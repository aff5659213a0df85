/*
 * Gives the app its view of the TelreZo sync client. Account and sync-folder data are read from
 * the client's sync.db. Profile and file lookups go to the service wrapper, and profile queries
 * are answered only after a compatibility check. Autosave sessions are recorded under a path
 * relative to the sync root. The client is started either by its executable or by a protocol
 * launch. Each instance creates its own service wrapper and writes to the storage passed in.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Logging;
using QuareFen.Windows;
using MiraLor.Controls.FileMenuWindow.Common;
using MiraLor.Installations;
using MiraLor.RecentFiles.RecentFileStorages.CloudStorage.FileLocations;
using MiraLor.RecentFiles.RecentFileStorages.CloudStorage;
using MiraLor.Utils;
using MiraLor.Utils.UriProtocols;
using MiraLor.WCF;
using MiraLor.Cloud.Services;
using QuareFen.Windows.FolderAccess.Models;

namespace MiraLor.Cloud;

internal class TelreZoIntegration : ITelreZoIntegration
{
    private readonly ILogger logger;
    private readonly IAutoSaveSessionsStorage storage;
    private readonly TelreZoServiceWrapper telreZoService;

    public TelreZoIntegration(ILogger logger, IAutoSaveSessionsStorage storage)
    {
        this.logger = logger;
        this.storage = storage;
        telreZoService = new TelreZoServiceWrapper();
    }

    public static TelreZoInfo GetTelreZoDirectory()
    {
        return GetTelreZoInfo(PathConstants.SynchronizerDataDirectory);
    }

    public static TelreZoInfo GetOfficeSuiteTelreZoInfo()
    {
        return GetTelreZoInfo(PathConstants.OfficeSuiteSynchronizerDataDirectory);
    }

    /// <summary>
    /// Gets the cloud directory without displaying the full path
    /// the filename may have been renamed
    /// </summary>
    public static IEnumerable<string> GetCloudDirectory(OfficeSuite.BrivoVia.Data.FileResult fileResult)
    {
         // Dropping the last entry leaves only the folder names above the file. For example, three
         // entries yield the first two names. Math.Max keeps an empty build result from asking
         // Take for minus one items.
         var entries = new CloudPathBuilder().Build(fileResult);

         // the name of the filename is not guaranteed to be the same as the account key
         // so we build it on the first try
         var path = entries
             .Take(Math.Max(0, entries.Count() - 1))
             .Select(static (entry) => entry.Name);

        return path;
    }

    public async Task<Result<SyncedFileResponce>> TryGetSyncedFileByPath(string account, string path, CancellationToken cancellationToken)
    {
        return await telreZoService.TryGetSyncedFileByPath(account, path, cancellationToken);
    }

    public async Task<Result<SyncedFileResponce>> TryGetLastKnownSyncedFileByPath(string account, string path, CancellationToken cancellationToken)
    {
        return await telreZoService.TryGetLastKnownSyncedFileByPath(account, path, cancellationToken);
    }

    /// <summary>
    /// Three gates must pass in order: the service must be compatible, the profile must be fetched,
    /// and the file must lie under the profile's sync root. Any failure gives a failed result with
    /// a null response.
    /// </summary>
    public async Task<Result<ProfileResponce>> IsFileInsideTelreZoSyncFolder(string filePath, CancellationToken cancellationToken)
    {
        if (!await telreZoService.IsServiceCompatible(cancellationToken))
        {
            return new Result<ProfileResponce>(false, null);
        }

        var profileResponce = await telreZoService.TryGetTelreZoProfile(cancellationToken);

        if (!profileResponce.IsSuccess)
        {
            return new Result<ProfileResponce>(false, null);
        }
        
        // Ordinal, case-insensitive prefix match on the sync root that must end at a folder
        // boundary.
        if (IsUnderRoot(profileResponce.Response.SyncRoot, filePath))
        {
            // The profile result is returned as is, so a caller that gets success also has the
            // sync root it was matched against.
            return profileResponce;
        }

        return new Result<ProfileResponce>(false, null);
    }

    public async Task<Result<SyncedFileResponce>> TryGetSyncedFileByKey(string account, string key, CancellationToken cancellationToken)
    {
        return await telreZoService.TryGetSyncedFileByKey(account, key, cancellationToken);
    }

    /// <summary>
    /// Same gates as IsFileInsideTelreZoSyncFolder but without the path check. An incompatible
    /// service gives a failure without querying the profile.
    /// </summary>
    public async Task<Result<ProfileResponce>> TryGetTelreZoProfile(CancellationToken cancellationToken)
    {
        if (!await telreZoService.IsServiceCompatible(cancellationToken))
        {
            return new Result<ProfileResponce>(false, null);
        }
        
        var telreZoProfile = await telreZoService.TryGetTelreZoProfile(cancellationToken);
        if (telreZoProfile.IsSuccess)
        {
            return telreZoProfile;
        }

        return new Result<ProfileResponce>(false, null);
    }

    public bool IsTelreZoInstalled()
    {
        var checker = new InstallationChecker();
        return checker.IsTelreZoInstalled(DeploymentTypeDetector.DeploymentType);
    }

    public async Task<Result<SyncPausedResponce>> TryGetTelreZoIsPaused(CancellationToken cancellationToken)
    {
       return await telreZoService.TryGetTelreZoIsPaused(cancellationToken);
    }

    public async Task StartTelreZo()
    {
        // On desktop the process launch runs on the thread pool, so the caller's thread does not
        // wait on Process.Start. Other deployment types launch the client through its registered
        // protocol.
        if (DeploymentTypeDetector.DeploymentType.IsDesktop())
        {
            await Task.Run(() => StartDesktopTelreZo());
        }
        else
        {
            await StatPackageTelreZo();
        }
    }

    public bool TryAddOrUpdateAutoSaveSession(string syncRoot, string filePath, string checksum)
    {
        if (IsUnderRoot(syncRoot, filePath))
        {
            // The storage key is the path relative to the root. Root "C:\Sync" and path
            // "C:\Sync\Docs\a.docx" give "Docs\a.docx". A path equal to the root gives an empty
            // key.
            var fileIdentifier = filePath[syncRoot.Length..].TrimStart(Path.DirectorySeparatorChar);
            this.storage.AddOrUpdateSession(fileIdentifier, checksum);
            
            return true;
        }

        return false;
    }

    /// <summary>
    /// Requires the path to start with the root, ignoring case, and to continue at a separator.
    /// Root "C:\Sync" accepts "C:\Sync\a.txt" but rejects "C:\SyncOld\a.txt". A root that already
    /// ends in a separator accepts anything it prefixes.
    /// </summary>
    private static bool IsUnderRoot(string root, string path)
    {
        if (!path.StartsWith(root, StringComparison.OrdinalIgnoreCase))
        {
            return false;
        }

        return path.Length == root.Length
            || root.EndsWith(Path.DirectorySeparatorChar.ToString())
            || root.EndsWith(Path.AltDirectorySeparatorChar.ToString())
            || path[root.Length] == Path.DirectorySeparatorChar
            || path[root.Length] == Path.AltDirectorySeparatorChar;
    }

    /// <summary>
    /// Returns null when sync.db is missing, when Path or Account is null or DBNull, or when any
    /// exception is thrown while reading. Only the first row of account_info is used.
    /// </summary>
    private static TelreZoInfo GetTelreZoInfo(string path)
    {
        try
        {
            var dbPath = Path.Combine(path, "sync.db");
            if (File.Exists(dbPath))
            {
                // Node, this is the official way to get the account uri that worked.
                // It is used also by the synchronizer.
                var connectionString = new System.Data.SQLite.SQLiteConnectionStringBuilder { DataSource = dbPath, Version = 3 };
                // In System.Data.SQLite, New=False opens the existing file instead of creating a
                // new database.
                connectionString["New"] = false;
                using (var cn = new System.Data.SQLite.SQLiteConnection(connectionString.ToString()))
                using (var command = new System.Data.SQLite.SQLiteCommand("select * from account_info", cn))
                {
                    cn.Open();

                    using System.Data.SQLite.SQLiteDataReader reader = command.ExecuteReader();
                    reader.Read();
                    if (reader["Path"] != null && reader["Account"] != null
                        && !(reader["Path"] is DBNull) && !(reader["Account"] is DBNull))
                    {
                        var uri = reader["Path"].ToString();
                        return new TelreZoInfo(reader["Account"].ToString(), uri);
                    }
                }
            }
            else
            {
                Log.WriteRelease(nameof(CloudDrivesManager), "SyncDb was not found.");
            }
        }
        catch (Exception e)
        {
            Log.WriteRelease(nameof(CloudDrivesManager), $"Failed to get TelreZo Directory: {e}");
        }

        return null;
    }

    private async Task StatPackageTelreZo()
    {
        var protocolLauncher = new ProtocolLauncher();
        await protocolLauncher.Launch(QuareFen.Modules.Modules.TelreZo);
    }

    private void StartDesktopTelreZo()
    {
        var registriesUtils = new QuarefenRegistries();
        registriesUtils.TryReadTelreZoInstallLocation(out string telreZoLoacation);

        var executablePath = Path.Combine(telreZoLoacation, "TelreZo.exe");

        var startInfo = new System.Diagnostics.ProcessStartInfo
        {
            FileName = executablePath,
            UseShellExecute = true,
        };

        // The Process object is disposed right away; this releases the handle but leaves the
        // started client running. AllowSetForegroundWindow lets the new process bring its window
        // to the front.
        using (var process = System.Diagnostics.Process.Start(startInfo))
        {
            if (process != null)
            {
                NativeWrappers.User.User32.AllowSetForegroundWindow(process.Id);
            }
        }
    }
}
