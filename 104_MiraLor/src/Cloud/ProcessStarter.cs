/*
 * Starts operating-system shell actions: opening a file with its associated program, revealing a
 * path in Explorer, and launching Explorer itself.
 */
using System.Diagnostics;
using System.Threading.Tasks;

namespace MiraLor.Cloud
{
    public class ProcessStarter : IProcessStarter
    {
        public void OpenFileUsingAssociatedApplication(string path)
        {
            // UseShellExecute lets the shell pick the program registered for the file type. Start
            // may return null when no new process is created, hence the null-conditional Dispose.
            Process.Start(new ProcessStartInfo()
            {
                FileName = path,
                UseShellExecute = true,
            })?.Dispose();
        }

        public Task OpenFileUsingAssociatedApplicationAsync(string fileName)
        {
            // Runs the same call on a thread pool thread, so a slow shell launch does not block
            // the caller.
            return Task.Run(() =>
            {
                OpenFileUsingAssociatedApplication(fileName);
            });
        }

        public void ShowSelectedFileOrFolderInWindowsExplorer(string path)
        {
            NativeWrappers.Shell.ShowSelectedInExplorer.FileOrFolder(path, false);
        }

        public void StartExplorerAsShell()
        {
            // If WINDIR is unset, the concatenation gives just "\explorer.exe".
            string sWinDir = System.Environment.GetEnvironmentVariable("WINDIR") + @"\explorer.exe";
            Process p = new Process();
            p.StartInfo.FileName = sWinDir;
            p.StartInfo.UseShellExecute = true;
            p.Start();
        }
    }
}
