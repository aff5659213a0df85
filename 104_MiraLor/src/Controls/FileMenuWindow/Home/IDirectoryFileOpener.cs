/*
 * A single async call that opens a file, given a directory path string.
 */
using System.Threading.Tasks;

namespace MiraLor.Controls.FileMenuWindow.Home
{
    public interface IDirectoryFileOpener
    {
        Task OpenFileFromDirectory(string directory);
    }
}
