/*
 * Lets the user pick files from a given starting directory and passes the chosen paths to the
 * local file opener, which opens them or recovers them. The filter delegate is invoked on every
 * call.
 */
using MiraLor.FileDialogs;
using System;
using System.Threading.Tasks;

namespace MiraLor.Controls.FileMenuWindow.Home;

internal class DirectoryFileOpener : IDirectoryFileOpener
{
    private readonly Func<string> _fileFilter;
    private readonly ILocalFileOpener _localFileOpener;

    public DirectoryFileOpener(Func<string> fileFilter, ILocalFileOpener localFileOpener)
    {
        _fileFilter = fileFilter;
        _localFileOpener = localFileOpener;
    }

    public async Task OpenFileFromDirectory(string directory)
    {
        var openFileSelector = new OpenFileSelector(EldaNix.Current.LastUsedDocumentStore);
        // If the selection yields no file names, nothing is opened.
        if (openFileSelector.TryGetFileNamesFromInitialDirectory(_fileFilter.Invoke(), directory, out string[] fileNames))
        {
            await _localFileOpener.OpenOrRecoverLocalFiles(fileNames);
        }
    }
}
