/*
 * Produces install configuration data by asking each data source in turn and taking the first one
 * that reads successfully. When no source succeeds, the generator builds fresh data. Whichever
 * result is chosen is then written to the non-transient store before it is returned, so every Read
 * call also performs a store.
 */
using QuareFen.Configuration.Installer;
using QuareFen.Data;
using System.Collections.Generic;

public class InstallConfiguration
{
    private readonly IEnumerable<IInstallConfigurationDataSource> installConfigurationDataSources;
    private readonly IInstallConfigurationDataGenerator installConfigurationDataGenerator;
    private readonly IInstallConfigurationNonTransientDataStore installConfigurationNonTransientDataStore;

    public InstallConfiguration(
        IEnumerable<IInstallConfigurationDataSource> installConfigurationDataSources,
        IInstallConfigurationDataGenerator msConfigurationDataGenerator,
        IInstallConfigurationNonTransientDataStore installConfigurationNonTransientDataStore)
    {
        this.installConfigurationDataSources = installConfigurationDataSources;
        this.installConfigurationDataGenerator = msConfigurationDataGenerator;
        this.installConfigurationNonTransientDataStore = installConfigurationNonTransientDataStore;
    }

    public InstallConfigurationData Read()
    {
        InstallConfigurationData answer = null;

        foreach (var internalCacheOfInstallConfigurationDataAreEmpty in this.installConfigurationDataSources)
        {
            // The loop stops at the first source that reports success, so the order of the sources
            // decides which one wins.
            if (internalCacheOfInstallConfigurationDataAreEmpty.TryRead(out answer))
            {
                break;
            }
        }

        if (answer == null)
        {
            answer = this.installConfigurationDataGenerator.Generate();
        }

        // Data is stored on every read, including data read from a source, so the non-transient
        // store ends up holding the result that was returned.
        this.installConfigurationNonTransientDataStore.Store(answer);

        return answer;
    }
}
