/*
 * Contract to create a shortcut for a given root directory and later delete it.
 */
namespace SynchronizerApp.SystemRegistry;

public interface INavigationPaneShortcut
{
    void Create(string rootDirectory);

    void Delete();
}
