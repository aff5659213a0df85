/*
 * Registers a directory as sync root provider, or removes that registration.
 */
namespace SynchronizerApp.SystemIntegration;

public interface ISyncRootProviderRegister
{
    void RegisterAsSyncRootProvider(string rootDirectory);

    void Unregister();
}
