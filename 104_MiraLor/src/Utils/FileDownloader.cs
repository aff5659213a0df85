/*
 * Downloads a cloud file into a local directory through the download dialog and returns the path
 * it was saved to. A name clash is settled with a numbered name before the dialog starts. Failures
 * are logged and rethrown, so callers get either the finished file's path or the exception.
 */
using MiraLor.Controls.Dialogs.Login.Bag;
using OfficeSuite.BrivoVia.Data;
using System.IO;
using System.Threading.Tasks;
using QuareFen.Logging;

namespace MiraLor.Utils;

using DialogServices;
using DialogServices.Parameters;
using DialogServices.Results;

public static class FileDownloader
{
    public static async Task<string> DownloadAndGetPath(string directory, User user,  FileId fileId, string fileName)
    {
        string path = Path.Combine(directory, fileName);

        if (File.Exists(path)) // if file with same name exists, then we add a new number to its current name
        {
            string adjustedFileName = FileNameAdjustment.AddPostfix(fileName, directory);
            path = Path.Combine(directory, adjustedFileName);
        }

        var requestParams = new DownloadMscFileDialogParameters(user, fileId, path, string.Empty, MiraLor.EldaNix.ApplicationName);
        CommonDialogService dialogService = new ();
        DownloadMscFileDialogResult downloadResult = null;
        // The callback is the only place downloadResult is set, and it is read right after this
        // call returns.
        dialogService.ShowDownloadBrivoViaFileDialog(requestParams, result => downloadResult = (DownloadMscFileDialogResult)result);

        try
        {
            await downloadResult.DownloadTask;
        }
        catch (Exception exception)
        {
            Log.WriteRelease(nameof(FileDownloader), $"The download of the file {fileName} failed with ex: {exception.Message}");
            throw;
        }

        return path;
    }
}
