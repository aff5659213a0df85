/*
 * Supplies a per-mille value for A/B tests: a value already stored in the install's registries is
 * returned directly, and otherwise one is generated and written back. Provide and ProvideAsync
 * both try a plain read first. Only when that fails do they take a cross-process mutex keyed by
 * the product's registry name, read again, and then generate and store a value. A failed wait on
 * the mutex yields -1 instead of a value.
 */
namespace MiraLor.ABTests
{
    using System;
    using System.Threading.Tasks;
    using QuareFen.Configuration.Installer;
    using QuareFen.Core;
    using Utils.Products;

    public class PermileProvider
    {
        private readonly IInstallDataRegistries registries;
        /// <summary>
        /// Lazy, so product identification runs at most once per instance and only when the mutex
        /// is first needed.
        /// </summary>
        private Lazy<string> product = new(() => new ProductIdentifier().Identify().RegistryName);

        /// <summary>
        /// With the install's registries that the program registered.
        /// </summary>
        public PermileProvider()
            : this(global::CommonServiceLocator.ServiceLocator.Current.GetInstance<IInstallDataRegistries>())
        {
        }

        public PermileProvider(IInstallDataRegistries registries)
        {
            this.registries = registries;
        }

        public Task<int> ProvideAsync()
        {
            return ProvideAsync(1000);
        }

        public Task<int> ProvideAsync(int timeoutMs)
        {
            if (TryGetPermile(out var permile))
            {
                return Task.FromResult(permile);
            }

            // The slow path can wait on the mutex, so it runs on the thread pool, while a stored
            // value comes back synchronously.
            return Task<int>.Run(() => GetPermile(timeoutMs));
        }

        public int Provide(int timeoutMs = 1000)
        {
            if (TryGetPermile(out var permile))
            {
                return permile;
            }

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
            var random = new Random();
            // The upper bound is exclusive, so results run from 0 to 999.
            return random.Next(0, 1000);
        }

        private int GetPermile(int timeoutMs)
        {
            using (var mutex = new CrossProcessSynchronizationMutex($"FC8099ED-1B20-43E5-97AD-C7CCBDA739EE-{product.Value}"))
            {
                if (!mutex.WaitOne(timeoutMs))
                {
                    // -1 lies outside the generated 0 to 999 range, so it cannot be mistaken for a
                    // generated value.
                    return -1;
                }

                // This reads again under the lock because another process may have stored a value
                // after the first read, and generating again would overwrite that value with a
                // different one.
                if (TryGetPermile(out var permile))
                {
                    return permile;
                }

                var newPermile = Generate();
                StoreToRegistry(newPermile);
                return newPermile;
            }
        }
    }
}
