/*
 * Asynchronous sharing operations: drive files located by user and file id, drive files or shared
 * links sent zipped by email, and local documents located by path, sent plain or zipped.
 */
using MiraLor.Controls.Dialogs.Login.Bag;
using OfficeSuite.BrivoVia.Data;
using System.Threading.Tasks;

namespace MiraLor.ShareFiles;

public interface IShareFileService
{
    Task ShareDriveFile(User user, FileId fileId, string fileName);

    Task ZipAndEmailDriveFile(User user, FileId fileId, string fileName);

    Task ZipAndEmailSharedLink(FileId fileId, string fileName);

    Task ShareDocumentViaEmail(string filePath);

    Task ShareZipedDocumentViaEmail(string filePath);
}
