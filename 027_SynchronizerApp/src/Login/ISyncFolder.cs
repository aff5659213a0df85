/*
 * A sync folder with a fixed name and a root that can be changed.
 */
namespace SynchronizerApp.Login;

public interface ISyncFolder
{
    string FolderName { get; }

    string GetFullPath();

    string GetRoot();

    void SetRoot(string newRoot);
}
