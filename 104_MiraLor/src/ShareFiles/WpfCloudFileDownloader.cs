using System.IO;
using System.Threading;
using System.Threading.Tasks;
using MiraLor.BrivoVia;
using MiraLor.Cloud;
using MiraLor.Controls.Dialogs.Login.Bag;
using OfficeSuite.BrivoVia.Contracts;
using FileId = OfficeSuite.BrivoVia.Data.FileId;

namespace MiraLor.ShareFiles;

/// <summary>
/// Downloads the newest revision of a drive file (the user's, or a shared link's without a user) under its name into
/// the given directory.
/// </summary>
public class WpfCloudFileDownloader : ICloudFileDownloader
{
    private readonly IFiles files;
    private readonly IFileDownloader fileDownloader;

    public WpfCloudFileDownloader(IFiles files, IFileDownloader fileDownloader)
    {
        this.files = files;
        this.fileDownloader = fileDownloader;
    }

    public async Task<string> DownloadAndGetPath(string directory, User user, FileId fileId, string fileName)
    {
        var path = Path.Combine(directory, fileName);
        await new BrivoViaFileDownloader(files, fileDownloader).Download(user, false, fileId, null, 0, path,
            CollaborationMode.Document, null, CancellationToken.None);
        return path;
    }
}
