/*
 * Wraps the file operations the app needs behind an interface so callers can supply another
 * implementation.
 */
using System.IO;
namespace MiraLor.FileSystemIO;

public interface IFileSystem
{
    void DeleteFileSafely(string filePath);

    string GetTempFileName();

    DateTime GetFileLastWriteTimeUtc(string filePath);

    FileStream FileOpenRead(string filePath);

    bool FileExists(string filePath);

    void FileDelete(string filePath);

    void CopyFile(string sourceFileFile, string destinationFileName, bool overwrite);
}
