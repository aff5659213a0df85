namespace MiraLor.SingleSign;

/// <summary>
/// Defines names for different synchronization primitives like Mutex or WaitHandle for different application operations.
/// </summary>
public class SynchronizationPrimitivesNames
{
    /// <summary>
    /// Shared suffix of the client-installed names, so GetClientInstalledMutexName and
    /// ClientInstalledMutexName differ only by the module part.
    /// </summary>
    private const string ClientInstalledGuid = "F83FBE33-6546-4F0F-8C90-9BC338207EF8";

    private readonly string appId;

    /// <summary>
    /// Construct a new instance of <see cref="SynchronizationPrimitivesNames">SynchronizationPrimitivesNames</see>
    /// </summary>
    public SynchronizationPrimitivesNames(string appId)
    {
        this.appId = appId;

        // Has no appId, so apps with different product ids still exclude each other during single
        // sign on.
        SingleSignOnMutexName = "SingleSignOn_5E92344E-A205-40FB-8A75-CB5EB836E3D9";
        // The other names include appId, so each product gets its own lock for these operations.
        ClientInstalledMutexName = $"ClientInstalled_{appId}_{ClientInstalledGuid}";
        SavePaymentOnStartupMutexName = $"SavePayment_{appId}_A9B478D7-AA2E-4F52-814A-20BF09893EAC";
        StartupSetupMutexName = $"StartupSetup_{appId}_245F22FC-826B-4AB7-A2EE-796991064F63";
        MsiMigrationCleanupDialogMutexName = $"MigrationCleanupDialog_{appId}_358D9D02-3E11-41FA-8F1C-807043D72D63";
    }

    /// <summary>
    /// Gets a name for a mutex, used to synchronize single sign on processes.
    /// </summary>
    public string SingleSignOnMutexName { get; }

    /// <summary>
    /// Gets a name for a mutex, that ensures the app is installed only once by a user.
    /// </summary>
    public string ClientInstalledMutexName { get; }

    /// <summary>
    /// Gets a name for a mutex, that is used by the app to save the pending payment start.
    /// </summary>
    public string SavePaymentOnStartupMutexName { get; }

    /// <summary>
    /// Gets a name for a mutex, used to synchronize the startup setup processes.
    /// </summary>
    public string StartupSetupMutexName { get; }

    /// <summary>
    /// Gets a name for a mutex, that makes sure the MSI migration
    /// dialog is shown only once.
    /// </summary>
    public string MsiMigrationCleanupDialogMutexName { get; }

    /// <summary>
    /// Gets the mutex name for a given module.
    /// </summary>
    /// <param name="module">Module for which a mutex is needed.</param>
    public string GetClientInstalledMutexName(string module)
    {
        // Example: appId "A", module "M" gives "ClientInstalled_A_M_" followed by the shared GUID,
        // separate from the module-less name "ClientInstalled_A_...".
        return $"ClientInstalled_{appId}_{module}_{ClientInstalledGuid}";
    }
}
