/*
 * Holds the downloader's file names, lock file and recheck interval, and builds the container's
 * download address from the domain, container id and ".zip", with an optional time query that
 * varies per call.
 */
using System;
namespace OfficeSuite.TagManager.GarnoVia.Fetch;

public class DownloaderConfiguration
{
    private readonly string containerId;

    public DownloaderConfiguration(string domain, string containerId, string jsonFileName, string tmpFile, string zipFileName, int recheckTime, string lockFile)
    {
        this.Domain = domain;
        this.containerId = containerId;
        this.JsonFileName = jsonFileName;
        this.TmpFileName = tmpFile;
        this.ZipFileName = zipFileName;
        this.RecheckTimeInMinutes = recheckTime;
        this.LockFile = lockFile;
    }

    public string Domain { get; }
    public int RecheckTimeInMinutes { get; }
    public string LockFile { get; }
    public string TmpFileName { get; }
    public string JsonFileName { get; }
    public string ZipFileName { get; }

    public string GetContainerAddress(bool forceCheck = true)
    {
        // Parts are joined with no separator, so Domain must end with one; for example, Domain
        // "d/" and id "c1" give "d/c1.zip?t=" plus the milliseconds, or "d/c1.zip" when forceCheck
        // is false.
        return this.Domain + this.containerId + ".zip" + (forceCheck ? "?t=" + GetCurrentUnixTimeInMilliseconds().ToString() : string.Empty);
    }

    private long GetCurrentUnixTimeInMilliseconds()
    {
        return DateTimeOffset.Now.ToUnixTimeMilliseconds();
    }
}
