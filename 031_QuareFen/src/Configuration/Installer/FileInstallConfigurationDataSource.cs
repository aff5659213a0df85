/*
 * Reads install configuration data as UTF-8 JSON from one file path, retrying while file access
 * throws IOException. Exists and TryRead both run their file access through Retry. Retry repeats
 * the action up to maxRetries times with a fixed sleep between attempts and turns any other
 * exception into a false result. A missing file, or JSON that deserializes to null, also gives
 * false, so callers only need the boolean.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Data;
using System;
using System.IO;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace QuareFen.Configuration.Installer;

public class FileInstallConfigurationDataSource : IInstallConfigurationDataSource
{
    private readonly ILogger logger;
    private readonly string filePath;
    private readonly int retryDelayMilliseconds;
    private readonly int maxRetries;

    public FileInstallConfigurationDataSource(ILogger logger, string filePath, int retryDelayMilliseconds = 100, int maxRetries = 100)
    {
        this.logger = logger;
        this.filePath = filePath;
        this.retryDelayMilliseconds = retryDelayMilliseconds;
        this.maxRetries = maxRetries;
    }

    /// <summary>
    /// Passes the same values as the public constructor's defaults: 100 ms delay and 100 attempts.
    /// </summary>
    internal FileInstallConfigurationDataSource(ILogger logger, string filePath) : this(logger, filePath, 100, 100) { }

    public bool Exists()
    {
        return Retry(() => File.Exists(filePath));
    }

    public bool TryRead(out InstallConfigurationData? installConfigurationData)
    {
        InstallConfigurationData? installData = null;
        var result = Retry(() =>
        {
            if (!File.Exists(filePath))
            {
                logger.LogWarn($"Configuration file not found at path: {filePath}");
                return false;
            }

            string jsonContent;
            // FileShare.ReadWrite lets the read open the file while another handle has it open for
            // writing.
            using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            using (var reader = new StreamReader(fileStream, Encoding.UTF8))
            {
                jsonContent = reader.ReadToEnd();
            }
            installData = JsonSerializer.Deserialize(jsonContent, InstallerJsonSourceGenerationContext.Default.InstallConfigurationData);
            if (installData == null)
            {
                logger.LogWarn("Deserialized configuration data is null.");
                return false;
            }
            return true;
        });

        // Keeps the out value null whenever false is returned.
        installConfigurationData = result ? installData : null;
        return result;
    }

    /// <summary>
    /// With the defaults, a file that keeps throwing IOException is tried 100 times with 99 sleeps
    /// of 100 ms, about 9.9 seconds, before false is returned. JsonException is not an IOException,
    /// so malformed JSON fails on the first attempt.
    /// </summary>
    private bool Retry(Func<bool> action)
    {
        var retryCt = 0;

        while (retryCt < maxRetries)
        {
            try
            {
                return action();
            }
            catch (IOException e)
            {
                retryCt++;
                logger.LogWarn($"IOException encountered while reading file. Attempt {retryCt} of {maxRetries}. Retrying in {retryDelayMilliseconds}ms...", e);

                if (retryCt >= maxRetries)
                {
                    logger.LogError($"Failed to read configuration data from file after {maxRetries} attempts: {filePath}", e);
                    return false;
                }

                Thread.Sleep(retryDelayMilliseconds);
            }
            catch (Exception ex)
            {
                logger.LogError($"Error reading configuration data from file: {filePath}", ex);
                return false;
            }
        }

        // Reached only when maxRetries is zero or negative, in which case the action never runs.
        return false;
    }
}
