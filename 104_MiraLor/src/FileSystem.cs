/*
 * Implements IFileSystem over System.IO, adding logging and a choice of temp folder. The
 * temp-folder choice is read once in the constructor, so one instance keeps the same setting for
 * its whole life. GetTempFileName returns a path to a file it has just created, either in the
 * system temp folder or under EldaNixData.Current.TemporaryFolder with a random name.
 * DeleteFileSafely logs and swallows failures, while FileDelete lets exceptions reach the caller.
 */
using System;
using System.IO;
using MiraLor.FileSystemIO;
using MiraLor.TagManager.Providers;
using QuareFen;
using QuareFen.Logging;
using QuareFen.Windows;
using OfficeSuite.BrivoVia.Conversions;

namespace MiraLor
{
    public class FileSystem : IFileSystem
    {
        private readonly bool usePackageTemp;

        public FileSystem(Func<ITempPathConfigProvider> tempConfigProviderFactory)
        {
            // The factory is invoked once and the provider is not kept, so later changes to its
            // setting do not affect this instance.
            this.usePackageTemp = tempConfigProviderFactory.Invoke().UsePackageTemp();
        }

        public void DeleteFileSafely(string filePath)
        {
            try
            {
                // Null, empty or whitespace paths are skipped without any log entry, rather than
                // passed on to File.Delete.
                if (!string.IsNullOrWhiteSpace(filePath))
                {
                    File.Delete(filePath);
                }
            }
            catch (Exception ex)
            {
                // The failure is only logged, so callers cannot tell whether the file was removed.
                Log.WriteRelease(nameof(FileSystem), $"Failed to delete: {filePath} {ex}");
            }
        }

        public string GetTempFileName()
        {
            try
            {
                string tempFileName;
                if (usePackageTemp)
                {
                    tempFileName = GetApplicationDataTempFileNameImpl();
                }
                else
                {
                    tempFileName = System.IO.Path.GetTempFileName();
                }

                return tempFileName;
            }
            catch (Exception ex)
            {
                Log.WriteRelease(nameof(FileSystem), $"Failed to get temp file name: {ex}");
                // Unlike delete, a failure here is logged and then rethrown with its original
                // stack trace.
                throw;
            }
        }

        public long FileModificationTimeUtc(string filePath)
        {
            var lastWriteTimeUtc = File.GetLastWriteTimeUtc(filePath);

            // The unit and epoch of the returned number follow UnixTimeConverter.ToUnixTimestamp.
            return UnixTimeConverter.ToUnixTimestamp(lastWriteTimeUtc);
        }

        public DateTime GetFileLastWriteTimeUtc(string filePath)
        {
            return File.GetLastWriteTimeUtc(filePath);
        }

        public FileStream FileOpenRead(string filePath)
        {
            return File.OpenRead(filePath);
        }

        public bool FileExists(string filePath)
        {
            return File.Exists(filePath);
        }

        public void FileDelete(string filePath)
        {
            File.Delete(filePath);
        }

        public void CopyFile(string sourceFileFile, string destinationFileName, bool overwrite)
        {
            File.Copy(sourceFileFile, destinationFileName, overwrite);
        }

        private string GetApplicationDataTempFileNameImpl()
        {
            String path = System.IO.Path.Combine(EldaNixData.Current.TemporaryFolder.Path, System.IO.Path.GetRandomFileName());
            // Creating the file and disposing the stream at once leaves an empty file, as
            // Path.GetTempFileName does for its own path.
            using (File.Create(path))
            {
            }

            return path;
        }
    }
}
