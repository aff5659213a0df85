/*
 * Exports the application's log files as one zip archive in a folder the caller names, and returns
 * the archive's full path. It first copies every file in the logs directory into a new temporary
 * directory on a worker thread, retrying each copy. It then builds the zip from those copies, not
 * from the live log files. The temporary directory is removed whether the export succeeds or
 * throws.
 */
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Polly;
using Polly.Contrib.WaitAndRetry;
using Synchronizer.FileSystem;
using SynchronizerApp.Configurations;

namespace SynchronizerApp.Services;

public class DiagnosticsLogsExporter(IAppConfig appConfig, IFileSystemFacade fileSystem) : IDiagnosticsLogsExporter
{
    public async Task<string> Export(string destination)
    {
        // Uses local time down to ten-thousandths of a second, so exports started in quick
        // succession still get different archive names.
        string fileName = $"TelreZo_logs_{System.DateTime.Now:yyyy.MM.dd.HH.mm.ss.ffff}.zip";
        string tempDir = null;

        try
        {
            tempDir = fileSystem.GetTemporaryDirectory();

            var logFiles = Directory.GetFiles(appConfig.GetOrCreateLogsDirectory());
            
            // Runs the copy loop on a worker thread, so the caller is not blocked by the copies or
            // the retry waits.
            var logFilePaths = await Task.Run(() =>
            {
                var destinations = new List<string>();
                
                foreach (var file in logFiles)
                {
                    // Skips entries that disappeared between listing the directory and reaching
                    // them in the loop.
                    if (File.Exists(file))
                    {
                        var destinationFileName = Path.Combine(tempDir, Path.GetFileName(file));
                        
                        // Allows up to 5 retries after the first attempt, each after a randomized
                        // wait between 50 and 300 ms. If the last retry also throws, the exception
                        // leaves Export, after the finally block has run.
                        Policy.Handle<System.Exception>()
                            .WaitAndRetry(
                                Backoff.AwsDecorrelatedJitterBackoff(
                                    minDelay: System.TimeSpan.FromMilliseconds(50), 
                                    maxDelay: System.TimeSpan.FromMilliseconds(300),
                                    retryCount: 5))
                            .Execute(() =>
                            {
                                // This check is repeated on every attempt, so a file deleted
                                // between retries is skipped instead of failing again.
                                if (File.Exists(file))
                                {
                                    fileSystem.CopyFile(file, destinationFileName);
                                    destinations.Add(destinationFileName);
                                }
                            });
                    }
                }

                return destinations;
            });

            string archivePath = Path.Combine(destination, fileName);
            fileSystem.CreateZipArchive(logFilePaths, archivePath);

            return archivePath;
        }
        finally
        {
            // Runs on failure as well, so the temporary copies are removed even when copying or
            // zipping throws.
            fileSystem.DeleteDirectoryRecursive(tempDir);
        }
    }
}
