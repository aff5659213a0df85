/*
 * Returns a country code, reading the one stored in install data first. If none is stored, it
 * fetches one from the connect service and stores it under a cross-process mutex. The registry is
 * checked again while the mutex is held, so a value that another process stored first wins over
 * the fresh fetch.
 */
using QuareFen.Configuration.Installer;
using OfficeSuite.BrivoVia.Contracts;

namespace MiraLor.ABTests;

public class CountryCodeProvider : ICountryCodeProvider
{
    private readonly IConnect connect;
    private readonly IInstallDataRegistries registries;

    public CountryCodeProvider(IConnect connect, IInstallDataRegistries registries)
    {
        this.connect = connect;
        this.registries = registries;
    }

    public Task<string> Provide()
    {
        // The 1000 ms default bounds only the mutex wait, not the network fetch.
        return Provide(1000);
    }

    /// <summary>
    /// A fetch failure is swallowed, and the method then returns whatever the failed registry
    /// lookup left in countryCode.
    /// </summary>
    public async Task<string> Provide(int timeoutMs)
    {
        bool tryGetCountryCodeIsSuccesful = TryGetCountryCode(out string? countryCode);

        if (tryGetCountryCodeIsSuccesful)
        {
            return countryCode;
        }

        try
        {
            countryCode = await connect.GetCountryCode(CancellationToken.None);
        }
        catch
        {
            return countryCode;
        }

        // If the mutex isn't acquired within timeoutMs, the TimeoutException surfaces from the
        // awaited task to the caller.
        return countryCode = await Task.Run(() =>
        {
            using QuareFen.Core.CrossProcessSynchronizationMutex cpmut = new("27A466A3-F81B-4574-A50F-C1F4776B62AF");
            bool gotMutex = cpmut.WaitOne(timeoutMs);
            if (!gotMutex) throw new TimeoutException("Could not acquire country code mutex.");
            // Another process may have stored a code between the first lookup and taking the
            // mutex; that stored code is returned and the fetched one is dropped.
            bool canGetCountryCode = TryGetCountryCode(out string? storedCountryCode);
            if (canGetCountryCode)
            {
                return storedCountryCode!;
            }

            StoreToRegistry(countryCode!);

            return countryCode!;
        });
    }

    private void StoreToRegistry(string countryCode)
    {
        registries.WriteCoutryCode(countryCode);
    }

    private bool TryGetCountryCode(out string? countryCode)
    {
        return registries.TryGetCountryCode(out countryCode);
    }
}
