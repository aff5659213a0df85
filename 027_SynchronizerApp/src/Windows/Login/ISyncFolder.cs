/*
 * Contract for a sync folder whose name is read-only while its root can be read and replaced.
 */
namespace SynchronizerApp.Windows.Login;

public interface ISyncFolder
{
    string FolderName { get; }
    string GetFullPath();
    string GetRoot();
    void SetRoot(string newRoot);
}
