/*
 * Runs a shortcut-enabling step once per Run call. It builds a Windows10PackageShortcutsPolyfill
 * with the injected logger and blocks on its async call, passing the caller's token. Any exception
 * is logged rather than rethrown.
 */
using System;
using System.Threading;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Windows.Appx;

namespace QuareFen.Services.MicroServices
{
    public class Windows10PackageShortcutsPolyfillService : IService, IDisposable
    {
        private readonly ILogger logger;

        public Windows10PackageShortcutsPolyfillService(ILogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// Releases nothing, not even the injected logger.
        /// </summary>
        public void Dispose()
        {
        }

        public void Run(CancellationToken cancellationToken)
        {
            logger.LogInfo("Windows10PackageShortcutsPolyfillService: Starting...");

            try
            {

                var posEnabler = new Windows10PackageShortcutsPolyfill(logger);
                // GetAwaiter().GetResult() rethrows the task's exception unwrapped rather than as
                // an AggregateException, so the catch logs the exception itself.
                posEnabler.EnableAppxDesktopShortcutsAsync(cancellationToken).GetAwaiter().GetResult();
            }
            catch (Exception ex)
            {
                logger.LogError("Error while running EnableAppxDesktopShortcutsAsync:", ex);
            }
            // Logged after both success and a caught failure, cancellation included.
            logger.LogInfo("Windows10PackageShortcutsPolyfillService: Finished.");
        }
    }
}
