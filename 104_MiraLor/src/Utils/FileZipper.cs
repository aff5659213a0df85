/*
 * Compresses one file into a zip beside it on a thread-pool task, and returns the zip path when
 * the task completes.
 */
using System.IO;
using System.IO.Compression;
using System.Threading.Tasks;

namespace MiraLor.Utils
{
    public class FileZipper
    {
        public Task<string> Zip(string fileName)
        {
            return Task.Run(() =>
            {
                var zipFile = Path.ChangeExtension(fileName, ".zip");
                // Opening an archive in Create mode fails if the file already exists, so any
                // earlier zip is removed first. For example, report.txt becomes report.zip.
                if (File.Exists(zipFile))
                    File.Delete(zipFile);

                using (var zipArchive = ZipFile.Open(zipFile, ZipArchiveMode.Create))
                    zipArchive.CreateEntryFromFile(fileName, Path.GetFileName(fileName));

                return zipFile;
            });
        }
    }
}
