using OfficeSuite.BrivoVia.Data;

namespace MiraLor.Cloud;

/// <summary>
/// Two sync overloads: one targets a parent folder and file name, the other an existing file id.
/// </summary>
public interface IFileSyncer
{
    Task<FileResult> Sync(string account, string token, string parentId,
      string path, string fileName, FileSession session, CancellationToken cancellationToken);

    Task<FileResult> Sync(string account, string token, OfficeSuite.BrivoVia.Data.FileId fileId,
      string path, FileSession session, CancellationToken cancellationToken);
}
