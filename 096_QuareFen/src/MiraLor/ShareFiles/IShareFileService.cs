/*
 * Shares cloud drive files, shared links or local documents, either directly or zipped for email.
 */
using QuareFen.BrivoVia.Login;
using OfficeSuite.BrivoVia.Data;

namespace MiraLor.ShareFiles;

public interface IShareFileService
{
    Task ShareDriveFile(User user, FileId fileId, string fileName);

    Task ZipAndEmailDriveFile(User user, FileId fileId, string fileName);

    Task ZipAndEmailSharedLink(FileId fileId, string fileName);

    Task ShareDocumentViaEmail(string filePath);

    Task ShareZipedDocumentViaEmail(string filePath);
}
