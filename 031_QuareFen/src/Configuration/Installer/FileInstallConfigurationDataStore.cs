/*
 * Keeps install configuration data in one JSON file, creating its directory when missing and
 * retrying file access that throws IOException after a fixed delay. CreateAndStore reads the file
 * first. When the file is absent, unparsable, holds JSON null, or the read gives up,
 * CreateAndStore asks the injected generator for new data and writes it over the file.
 * GenerateAndOverwriteExisting does the same without reading first. Failures other than
 * IOException are logged and rethrown. CreateAndStore and GenerateAndOverwriteExisting swallow
 * those failures and go on with generated data, while Store lets them reach the caller.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Data;
using System;
using System.IO;
using System.Text.Json;
using System.Threading;

namespace QuareFen.Configuration.Installer;

public class FileInstallConfigurationDataStore : IFileInstallConfigurationDataStore
{
    private readonly ILogger logger;
    private readonly IInstallConfigurationDataGenerator installConfigurationDataGenerator;

    private readonly string filePath;
    private readonly int retryDelayMilliseconds;
    private readonly int maxRetries;
    public FileInstallConfigurationDataStore(
        ILogger logger,
        IInstallConfigurationDataGenerator installConfigurationDataGenerator,
        string filePath,
        int retryDelayMilliseconds = 100,
        int maxRetries = 100)
    {
        this.logger = logger;
        this.installConfigurationDataGenerator = installConfigurationDataGenerator;
        this.filePath = filePath;
        this.retryDelayMilliseconds = retryDelayMilliseconds;
        this.maxRetries = maxRetries;
    }
    /// <summary>
    /// Unlike the public constructor's default of 100, this overload allows 50 attempts. With the
    /// 100 ms delay, persistent IOException costs about five seconds per read or write.
    /// </summary>
    internal FileInstallConfigurationDataStore(
        ILogger logger,
        IInstallConfigurationDataGenerator installConfigurationDataGenerator,
        string filePath)
        : this(logger, installConfigurationDataGenerator, filePath, 100, 50)
    {
    }

    /// <summary>
    /// Returns the file's data when it can be read. Otherwise it returns freshly generated data,
    /// and that data is returned even if writing it to the file fails.
    /// </summary>
    public InstallConfigurationData CreateAndStore()
    {
        InstallConfigurationData installConfigurationData = null;
        try
        {
            // ReadFromFile rethrows non-IO errors after logging them, so this catch only turns
            // those errors into the regeneration path.
            installConfigurationData = ReadFromFile();
        }
        catch
        {
            // Error handled in ReadFromFile
        }

        return installConfigurationData ?? GenerateAndOverwriteExisting();

    }

    /// <summary>
    /// Replaces whatever the file holds, even valid data. A write failure is logged, and the
    /// generated data is still returned.
    /// </summary>
    public InstallConfigurationData GenerateAndOverwriteExisting()
    {
        var generatedInstallConfigurationData = GenerateInstallConfigurationData();
        try
        {
            WriteToFile(generatedInstallConfigurationData);
        }
        catch (Exception ex)
        {
            logger.LogError(ex);
        }

        return generatedInstallConfigurationData;
    }

    /// <summary>
    /// Unlike the other public methods, non-IO write errors propagate to the caller here.
    /// </summary>
    public void Store(InstallConfigurationData installConfigurationData)
    {
        WriteToFile(installConfigurationData);
    }

    /// <summary>
    /// Returns null in four cases: the file does not exist, its JSON is invalid, it deserializes to
    /// null, or every attempt threw IOException. Callers can't tell these cases apart.
    /// </summary>
    private InstallConfigurationData? ReadFromFile()
    {
        InstallConfigurationData? installConfigurationData = null;
        var retryCt = 0;

        logger.LogInfo($"FileInstallConfigurationDataStore: Reading configuration data from file...");

        while (retryCt < maxRetries)
        {
            try
            {
                // Ensure the directory exists
                var directoryPath = Path.GetDirectoryName(filePath);
                // Creating the directory during a read means a first run leaves the folder in
                // place even when no file is written.
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }

                if (File.Exists(filePath))
                {
                    logger.LogInfo($"Configuration file found: {filePath}");
                    try
                    {
                        string fileContent;
                        using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        using (var reader = new StreamReader(fileStream))
                        {
                            fileContent = reader.ReadToEnd();
                        }

                        installConfigurationData = JsonSerializer.Deserialize<InstallConfigurationData>(fileContent, InstallerJsonSourceGenerationContext.Default.InstallConfigurationData);
                        logger.LogInfo($"Configuration data retrieved from file: {filePath}");
                    }
                    catch (JsonException e)
                    {
                        logger.LogWarn("Could not read configuration file:", e);
                    }
                }
                // A missing file is not an error, so the method leaves the loop after one pass.
                break;
            }
            catch (IOException e)
            {
                retryCt++;
                logger.LogWarn($"IOException encountered while writing file. Attempt {retryCt} of {maxRetries}. Retrying in {retryDelayMilliseconds}ms...", e);

                // After the last failed attempt the loop ends, and null is returned without an
                // exception.
                if (retryCt >= maxRetries)
                {
                    logger.LogError($"Failed to read configuration data from file after {maxRetries} attempts: {filePath}", e);
                }

                Thread.Sleep(retryDelayMilliseconds);
            }
            catch (Exception ex)
            {
                logger.LogError($"Failed to read InstallConfigurationData to file '{filePath}'", ex);
                throw;
            }
        }
        return installConfigurationData;
    }

    /// <summary>
    /// Returns normally after maxRetries IOExceptions, having only logged the final failure.
    /// </summary>
    private void WriteToFile(InstallConfigurationData installConfigurationData)
    {
        var retryCt = 0;
        logger.LogInfo($"FileInstallConfigurationDataStore: Storing configuration data...");
        while (retryCt < maxRetries)
        {
            try
            {
                // Ensure the directory exists
                var directoryPath = Path.GetDirectoryName(filePath);
                if (!Directory.Exists(directoryPath))
                {
                    Directory.CreateDirectory(directoryPath);
                }

                // Overwrite the file with the new configuration data
                var jsonString = JsonSerializer.Serialize(installConfigurationData, InstallerJsonSourceGenerationContext.Default.InstallConfigurationData);
                // WriteAllText creates or truncates the file, so no stale content from a longer
                // earlier version remains.
                File.WriteAllText(filePath, jsonString);

                logger.LogInfo($"FileInstallConfigurationDataStore: Configuration data stored in file: '{filePath}'.");
                return;
            }
            catch (IOException e)
            {
                retryCt++;
                logger.LogWarn($"IOException encountered while writing file. Attempt {retryCt} of {maxRetries}. Retrying in {retryDelayMilliseconds}ms...", e);

                if (retryCt >= maxRetries)
                {
                    logger.LogError($"Failed to write configuration data from file after {maxRetries} attempts: {filePath}", e);
                }

                Thread.Sleep(retryDelayMilliseconds);
            }
            catch (Exception ex)
            {
                // Non-IO failures such as access denial are not retried.
                logger.LogError($"Failed to write InstallConfigurationData to file '{filePath}'", ex);
                throw;
            }
        }
    }

    /// <summary>
    /// Logged as a warning because generation only happens when stored data was missing or
    /// unusable, or an overwrite was requested.
    /// </summary>
    private InstallConfigurationData GenerateInstallConfigurationData()
    {
        logger.LogWarn($"FileInstallConfigurationDataStore: Configuration data not found, generating new data...");
        return installConfigurationDataGenerator.Generate();
    }
}
