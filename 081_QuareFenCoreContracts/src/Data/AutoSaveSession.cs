/*
 * Immutable pair of a session's relative path and its checksum, both fixed at construction.
 */
namespace QuareFen.Core.Contracts.Data;

public class AutoSaveSession
{
    public AutoSaveSession(string relativePath, string checksum)
    {
        RelativePath = relativePath;
        Checksum = checksum;
    }

    public string RelativePath { get; }

    public string Checksum { get; }
}
