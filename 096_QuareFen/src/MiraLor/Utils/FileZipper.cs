/*
 * Compresses a single file into a zip placed beside it, working on a thread-pool task, and returns
 * the zip's path.
 */
using System.IO;
using System.IO.Compression;

namespace MiraLor.Utils;

public class FileZipper
{
    public Task<string> Zip(string fileName)
    {
        return Task.Run(() =>
        {
            // For example, C:\a\report.log becomes C:\a\report.zip. Any existing file at that path
            // is deleted first, because Create mode will not open an existing file.
            var zipFileName = Path.ChangeExtension(fileName, ".zip");

            if (File.Exists(zipFileName))
            {
                File.Delete(zipFileName);
            }

            using var archive = ZipFile.Open(zipFileName, ZipArchiveMode.Create);
            archive.CreateEntryFromFile(fileName, Path.GetFileName(fileName));

            return zipFileName;
        });
    }
}
