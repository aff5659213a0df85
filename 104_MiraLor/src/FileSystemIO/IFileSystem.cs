/*
 * Groups the file operations used here behind one contract: temp file names, UTC last-write time,
 * read streams, existence checks, deletion, safe deletion, and copying with an overwrite flag.
 */
namespace MiraLor.FileSystemIO
{
    using System;
    using System.IO;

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
}
