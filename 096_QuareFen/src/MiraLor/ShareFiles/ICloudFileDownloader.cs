/*
 * Downloads a cloud file for a user into a directory and returns the local path.
 */
using MiraLor.Controls.Dialogs.Login.Bag;
using OfficeSuite.BrivoVia.Data;

namespace MiraLor.ShareFiles;

public interface ICloudFileDownloader
{
    public Task<string> DownloadAndGetPath(string directory, User user, FileId fileId, string fileName);
}
