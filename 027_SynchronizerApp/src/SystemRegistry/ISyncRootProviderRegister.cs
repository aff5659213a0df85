/*
 * Contract to register a root directory as sync root provider and to undo that registration.
 */
namespace SynchronizerApp.SystemRegistry;

public interface ISyncRootProviderRegister
{
    void RegisterAsSyncRootProvider(string rootDirectory);

    void Unregister();
}
