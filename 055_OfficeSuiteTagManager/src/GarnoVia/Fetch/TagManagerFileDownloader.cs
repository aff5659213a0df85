/*
 * Downloads a zipped configuration over HTTP when the server reports a newer container version
 * than the caller's. A HEAD request reads the version header first, and only a greater version
 * leads to a GET. The body of the GET is saved to the configured zip path and checked against the
 * MD5 in the response's hash header. The first zip entry is extracted to a temporary file, which
 * then replaces the JSON file inside the lock-file scope. The finally block tries to delete both
 * temporary files however the download ends.
 */
using OfficeSuite.TagManager.IO;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;

namespace OfficeSuite.TagManager.GarnoVia.Fetch;

public class TagManagerFileDownloader(DownloaderConfiguration config, ITagManagerLogger logger) : ITagManagerFileDownloader
{
    public async Task Download(long containerVersion, CancellationToken ct)
    {
        string containerAddress = config.GetContainerAddress(true);
        string? unzipTemp = null;
        string? tempZip = null;

        try
        {
            EnsureDirectoryCreated();

            logger.LogInfo("checking: " + containerAddress);

            using (HttpClient client = new())
            {
                using (HttpResponseMessage connection = await Connect(client, containerAddress, HttpMethod.Head, ct))
                {
                    connection.EnsureSuccessStatusCode();

                    long containerVersionId = GetConnVersion(connection);

                    // Equal or older versions end the call without downloading. A header that
                    // can't be read gives -11, so with a current version of 5 this returns here.
                    if (containerVersionId <= containerVersion)
                    {
                        logger.LogInfo("Current version is still valid");
                        return;
                    }

                    logger.LogInfo($"Current version is not valid {containerVersionId} vs {containerVersion}");
                }

                logger.LogInfo("downloading: " + containerAddress);

                using HttpResponseMessage response = await Connect(client, containerAddress, HttpMethod.Get, ct);

                response.EnsureSuccessStatusCode();

                tempZip = config.ZipFileName;

                // Use local variables for streams to ensure deterministic disposal
                using (Stream networkStream = await response.Content.ReadAsStreamAsync())
                using (FileStream zipFileStream = File.Create(tempZip!))
                {
                    networkStream.Seek(0, SeekOrigin.Begin);
                    networkStream.CopyTo(zipFileStream);

                    // The hash is computed over the file just written, after rewinding it; a
                    // missing hash header fails the check just as a mismatch does.
                    if (!response.Headers.TryGetValues("x-goog-hash", out IEnumerable<string>? hashes) ||
                        !hashes.Contains("md5=" + ComputeHash(zipFileStream)))
                    {
                        throw new IOException("Config hash check failed");
                    }
                }
            }

            unzipTemp = config.TmpFileName;

            using (var archive = ZipFile.OpenRead(tempZip!))
            {
                archive.Entries.First().ExtractToFile(unzipTemp, true);
            }

            string jsonFile = config.JsonFileName!;

            // The old JSON file is deleted first so the move can take its name, and both steps run
            // inside the using scope for the lock file.
            using (FileStreamHelper.WaitForReadWriteStream(config.LockFile!, 50/*ms*/))
            {
                if (File.Exists(jsonFile))
                {
                    File.Delete(jsonFile);
                }

                File.Move(unzipTemp!, jsonFile);
            }
            logger.LogInfo($"Download tag manager completed.");
        }
        finally
        {
            // Remote stream will not be saved - cleanup zip files
            DeleteFile(tempZip);
            DeleteFile(unzipTemp);
        }
    }

    private void EnsureDirectoryCreated()
    {
        string? dirName = Path.GetDirectoryName(config.JsonFileName);

        if (!Directory.Exists(dirName!))
        {
            Directory.CreateDirectory(dirName!);
        }
    }

    private async Task<HttpResponseMessage> Connect(HttpClient client, string uri, HttpMethod method, CancellationToken ct)
    {
        HttpRequestMessage request = new(method, uri);
        HttpResponseMessage response = await client.SendAsync(request, ct);

        if (!response.IsSuccessStatusCode)
        {
            logger.LogDebug($"Call tag manager failed! Got: {response.StatusCode}");
        }

        return response;
    }

    private int GetConnVersion(HttpResponseMessage conn)
    {
        try
        {
            // Only the first value of the version header is parsed as an int; a missing or
            // non-numeric header is logged and falls through to -11.
            return int.Parse(conn.Headers.GetValues("x-goog-meta-containerversionid").First());
        }
        catch (Exception e)
        {
            logger.LogInfo("Failed to get container version!", e);
        }

        return -11;
    }

    private string ComputeHash(Stream stream)
    {
        // Ensure MD5 service is properly disposed
        using var md5Service = MD5.Create();
        // Reset position for safety if stream is reused
        stream.Seek(0, SeekOrigin.Begin);
        // The Base64 text of the MD5 digest, which the caller compares after adding an md5=
        // prefix.
        return Convert.ToBase64String(md5Service.ComputeHash(stream));
    }

    private void DeleteFile(string? filePath)
    {
        try
        {
            // Null paths, from an early return or a failure before assignment, are skipped by
            // File.Exists; delete errors are only logged, so cleanup never throws out of the
            // finally block.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
        }
        catch (Exception e)
        {
            logger.LogError("Failed to delete:", e);
        }
    }
}
