using System.Collections.Generic;

// The sync client's answers to the other apps, as TelreZoServiceWrapper receives them over its
// pipe and TelreZoIntegration hands them on. Callers name them without a namespace.
namespace MiraLor.MMC.SyncOtherApps
{
}

/// <summary>A file that the sync client keeps in its folder, with the cloud file it maps to.</summary>
public class SyncedFileResponce
{
    public string Account { get; set; }

    public string Key { get; set; }

    public string Path { get; set; }

    public string HeadRevision { get; set; }

    /// <summary>The server's modification time, as a Unix timestamp.</summary>
    public long Modified { get; set; }

    /// <summary>The folders from the cloud root down to the file, the file's own name last.</summary>
    public IEnumerable<string> CloudPath { get; set; }
}

/// <summary>The sync client's signed-in profile and the local folder it syncs.</summary>
public class ProfileResponce
{
    public string SyncRoot { get; set; }
}

public class SyncPausedResponce
{
    public bool SyncPaused { get; set; }
}
