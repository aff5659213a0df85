using System.Threading.Tasks;

namespace MiraLor.Cloud
{
    /// <summary>
    /// Opens files, folders and web addresses with the programs that the system associates with
    /// them, and shows a file selected in the file explorer.
    /// </summary>
    public interface IProcessStarter
    {
        void OpenFileUsingAssociatedApplication(string path);

        Task OpenFileUsingAssociatedApplicationAsync(string fileName);

        void ShowSelectedFileOrFolderInWindowsExplorer(string path);
    }
}
