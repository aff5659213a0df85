/*
 * Reasons registering or unregistering a sync root can fail, plus Unknown.
 */
namespace SynchronizerApp.Exceptions;

public enum RegistrationError
{
    SyncRootRegisteredByOtherSyncProvider,
    
    SyncRootCannotBeRegistered,
    
    SyncRootCannotBeUnRegistered,

    Unknown
}
