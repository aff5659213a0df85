using QuareFen.Configuration.Installer;
using QuareFen.Core;
using QuareFen.Windows.Packages;

namespace QuareFen.Windows.ABTests
{
    /// <summary>
    /// A permile provider which keeps the value in the install data registries
    /// </summary>
    public class PermileProvider : IPermileProvider
    {
        private readonly IInstallDataRegistries registries;

        private readonly IAppInfoProvider appInfoProvider;

        public PermileProvider(IInstallDataRegistries registries, IAppInfoProvider appInfoProvider)
        {
            this.registries = registries;
            this.appInfoProvider = appInfoProvider;
        }

        public Task<int> ProvideAsync()
        {
            return ProvideAsync(timeoutMs: 1000);
        }

        /// <summary>
        /// The fast path reads the registry synchronously. Only generation goes to the thread pool.
        /// </summary>
        public Task<int> ProvideAsync(int timeoutMs)
        {
            // use existing permile value if we can
            if (TryGetPermile(out int existingPermile))
            {
                return Task.FromResult(existingPermile);
            }

            // we don't have the permile value, the generation might take a while
            return Task.Run(() => GetPermile(timeoutMs));
        }

        public int Provide(int timeoutMs = 1000)
        {
            // use existing permile value if we can
            if (TryGetPermile(out int existingPermile))
            {
                return existingPermile;
            }

            // we don't have the permile value, the generation might take a while
            return GetPermile(timeoutMs);
        }

        private void StoreToRegistry(int permile)
        {
            registries.TryWritePermile(permile);
        }

        private bool TryGetPermile(out int permile)
        {
            return registries.TryReadPermile(out permile);
        }

        private int Generate()
        {
            return GeneratePermile(new Random());
        }

        /// <summary>
        /// Range is 0 to 999, because the upper bound of Random.Next is exclusive.
        /// </summary>
        internal static int GeneratePermile(Random random)
        {
            return random.Next(minValue: 0, maxValue: 1000);
        }

        /// <summary>
        /// A cross-process mutex per app family keeps two processes from storing different values.
        /// Returns -1 if the mutex is not acquired within timeoutMs.
        /// </summary>
        private int GetPermile(int timeoutMs)
        {
            using var mutex = new CrossProcessSynchronizationMutex(
                $"FC8099ED-1B20-43E5-97AD-C7CCBDA739EE-{appInfoProvider.GetAppFamilyName()}");

            if (!mutex.WaitOne(timeoutMs))
            {
                return -1;
            }

            // try once more
            if (TryGetPermile(out int existingPermile))
            {
                return existingPermile;
            }

            // generate and store permile otherwise
            int newPermile = Generate();
            // The write result is ignored, so the value is returned even if it was not stored, and
            // a later call may generate another.
            StoreToRegistry(newPermile); 
            
            return newPermile;
        }
    }
}
