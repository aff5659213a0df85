/*
 * Downloads a BrivoVia file in two steps. First it asks IFiles for the file's URL and revision,
 * plus a session when collaboration is started. Then it downloads that URL to fileName through
 * IFileDownloader and forwards progress percentages to the caller. A user with a non-empty account
 * and token gets the authenticated IFiles overloads; a null user or missing credentials get the
 * overloads without credentials. The URL, revision and session are returned after the download
 * completes.
 */
using MiraLor.Cloud;
using FileId = OfficeSuite.BrivoVia.Data.FileId;
using MiraLor.EventArguments;
using MiraLor.ViewModels;
using MiraLor.Controls.Dialogs.Login.Bag;
using OfficeSuite.BrivoVia.Contracts;
using OfficeSuite.BrivoVia.Data;

namespace MiraLor.BrivoVia;

public class BrivoViaFileDownloader {
    private IFiles files;
    private IFileDownloader fileDownloader;

    public BrivoViaFileDownloader(IFiles files, IFileDownloader fileDownloader) {
        this.files = files;
        this.fileDownloader = fileDownloader;
    }

    public async Task<UrlRevisionAndSession> Download(User user, bool startCollaborationOnBrivoVia, FileId fileId, string? version, int maxCollabModelVersion, string? fileName,
        CollaborationMode collaborationMode, IDownloadProgress? progress, CancellationToken cancellationToken) {
        UrlRevisionAndSession urlRevisionAndSession;
        if (user != null && !string.IsNullOrEmpty(user.Account) && !string.IsNullOrEmpty(user.Token)) {
            if (startCollaborationOnBrivoVia) {
                // On the collaboration path null is passed where the version would go, so the
                // caller's version argument is ignored whenever startCollaborationOnBrivoVia is
                // true.
                urlRevisionAndSession = await files.UrlRevisionAndSession(user.Account, user.Token, fileId, null, cancellationToken, maxCollabModelVersion, collaborationMode);
            } else {
                // Without collaboration no session exists, and ToUrlSessionAndRevision sets
                // Session to null in the returned value.
                urlRevisionAndSession = ToUrlSessionAndRevision(await files.UrlAndRevision(user.Account, user.Token, fileId, version, cancellationToken));
            }
        } else {
            if (startCollaborationOnBrivoVia) {
                urlRevisionAndSession = await files.UrlRevisionAndSession(fileId, null, cancellationToken, maxCollabModelVersion, collaborationMode);
            } else {
                UrlAndRevision r = await files.UrlAndRevision(fileId, version, cancellationToken);
                urlRevisionAndSession = ToUrlSessionAndRevision(r);
            }
        }

        // The handler is attached only for the duration of this download. If the download throws,
        // the handler is still detached.
        this.fileDownloader.DownloadProgressChanged += DownloadProgressChanged;
        try {
            await this.fileDownloader.DownloadFileAsync(urlRevisionAndSession.Url, fileName, cancellationToken);
        } finally {
            this.fileDownloader.DownloadProgressChanged -= DownloadProgressChanged;
        }

        return urlRevisionAndSession;

        // This local function captures progress, so with a null progress each progress event does
        // nothing.
        void DownloadProgressChanged(object _, ProgressChangedEventArgs e) {
            progress?.Report(e.ProgressPercentage);
        }
    }

    private static UrlRevisionAndSession ToUrlSessionAndRevision(UrlAndRevision r) => new UrlRevisionAndSession {
        Url = r.Url,
        Revision = r.Revision,
        Session = null
    };
}
