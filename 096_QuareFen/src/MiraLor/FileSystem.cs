/*
 * Implements the file-system interface directly over System.IO, with one choice fixed at
 * construction: temp files go either to the package's temporary folder or to the system temp
 * folder. The provider factory is invoked once in the constructor, so later configuration changes
 * do not affect an existing instance. Deletion comes in two forms: DeleteFileSafely skips blank
 * paths and logs any failure, while FileDelete lets exceptions reach the caller.
 */
using OfficeSuite.BrivoVia.Conversions;

namespace MiraLor;

/// <summary>
/// File system access backed by System.IO.
/// </summary>
public class FileSystem : FileSystemIO.IFileSystem
{
    private readonly bool usePackageTemp;

    public FileSystem(Func<TagManager.Providers.ITempPathConfigProvider> tempConfigProviderFactory)
    {
        usePackageTemp = tempConfigProviderFactory.Invoke().UsePackageTemp();
    }

    /// <summary>
    /// Never throws: a null, empty or whitespace path is ignored, and any exception from the delete
    /// is logged and swallowed.
    /// </summary>
    public void DeleteFileSafely(string filePath)
    {
        try
        {
            if (!string.IsNullOrWhiteSpace(filePath))
            {
                System.IO.File.Delete(filePath);
            }
        }
        catch (Exception exception)
        {
            QuareFen.Logging.Log.WriteRelease(nameof(FileSystem), $"Failed to delete: {filePath} {exception}");
        }
    }

    public string GetTempFileName()
    {
        try
        {
            // Both branches leave an empty file on disk and return its full path; any failure is
            // logged and then rethrown unchanged.
            return usePackageTemp ? GetApplicationDataTempFileNameImpl() : System.IO.Path.GetTempFileName();
        }
        catch (Exception ex)
        {
            QuareFen.Logging.Log.WriteRelease(nameof(FileSystem), $"Failed to get temp file name: {ex}");
            throw;
        }
    }

    public long FileModificationTimeUtc(string filePath) => UnixTimeConverter.ToUnixTimestamp(File.GetLastWriteTimeUtc(filePath));

    public DateTime GetFileLastWriteTimeUtc(string filePath) => File.GetLastWriteTimeUtc(filePath);

    public FileStream FileOpenRead(string filePath) => File.OpenRead(filePath);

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
        var result = Path.Combine(QuareFen.Windows.EldaNixData.Current.TemporaryFolder.Path, Path.GetRandomFileName());

        // Creating the file and closing the handle straight away reserves the random name on disk
        // before the path is returned, like Path.GetTempFileName does.
        using (File.Create(result))
        {
            return result;
        }
    }
}
