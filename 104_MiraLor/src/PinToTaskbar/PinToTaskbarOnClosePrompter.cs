/*
 * Offers, on app close, to pin the current app to the taskbar, at most once per application ID.
 * TryPromptOnCloseAsync runs cheap exits first: the automation test switch, platform support, then
 * whether the OS allows pinning. Next it creates a named mutex per application so only one process
 * continues, and it skips if a prompt date is already stored. It then requests the pin and records
 * the current UTC time, so later closes skip. Exceptions are logged and sent to telemetry rather
 * than rethrown, so a failure here never reaches the closing code.
 */
using System;
using QuareFen.Configuration;
using QuareFen.Constants;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Telemetry;
using QuareFen.Windows;
using MiraLor.Utils;
using System.Threading;
using System.Threading.Tasks;

namespace MiraLor.PinToTaskbar
{
    /// <see cref="IPinToTaskbarOnClosePrompter"/>
    public class PinToTaskbarOnClosePrompter : IPinToTaskbarOnClosePrompter
    {
        private const string LogTag = nameof(PinToTaskbarOnClosePrompter);
        // Use `Local\` so two user sessions on the same machine don't serialize through each
        // other (Windows isolates `Local\` per logon session).
        private const string MutexNamePrefix = @"Local\QuareFen.PinToTaskbar.";

        private readonly ITaskbarPinningService taskbarPinningService;
        private readonly IQuarefenRegistries registries;
        private readonly ITestConfiguration testConfiguration;
        private readonly ILogger logger;
        private readonly ITelemetry telemetry;

        public PinToTaskbarOnClosePrompter(
            ITaskbarPinningService taskbarPinningService,
            IQuarefenRegistries registries,
            ITestConfiguration testConfiguration,
            ILogger logger,
            ITelemetry telemetry)
        {
            this.taskbarPinningService = taskbarPinningService;
            this.registries = registries;
            this.testConfiguration = testConfiguration;
            this.logger = logger;
            this.telemetry = telemetry;
        }

        public async Task TryPromptOnCloseAsync(ApplicationID applicationId)
        {
            try
            {
                // Skip when the automation test mode disables the pin prompt: it is an OS-level
                // surface that the UI test host cannot reliably drive. Exit first, before mutex/registry.
                if (!testConfiguration.AutomationTestMode.PinToTaskbarPromptEnabled)
                {
                    logger.LogInfo($"{LogTag}: pin prompt is disabled under automation test mode; skipping for '{applicationId}'.");
                    return;
                }

                // Both flags are read once so that the logged values are exactly the ones tested
                // below.
                bool isSupported = taskbarPinningService.IsSupported;
                bool isPinningAllowed = taskbarPinningService.IsPinningAllowed;
                string familyName = MSPackage.Current.Id.FamilyName;
                logger.LogInfo($"{LogTag}: '{applicationId}' PFN={familyName} IsSupported={isSupported} IsPinningAllowed={isPinningAllowed}");

                if (!isSupported)
                {
                    logger.LogInfo($"{LogTag}: taskbar pinning is not supported (no taskbar, no package identity, or the feature is not unlocked). Skipping '{applicationId}'.");
                    return;
                }

                if (!isPinningAllowed)
                {
                    logger.LogInfo($"{LogTag}: IsPinningAllowed is false (group policy, device family, or Windows' pin-prompt throttle) — the OS would show no dialog. Skipping '{applicationId}'.");
                    return;
                }

                // The name is scoped per application ID, so different apps never contend while
                // processes of the same app do.
                string mutexName = MutexNamePrefix + applicationId.ToString();
                using Mutex mutex = new Mutex(false, mutexName, out bool acquired);
                // The out flag is true only when this call created the named mutex; if another
                // process already has it open, this one skips. The mutex is never waited on,
                // because its existence alone is the gate. The using declaration disposes it when
                // the method exits, so a later close can create it again.
                if (!acquired)
                {
                    logger.LogInfo($"{LogTag}: another process is handling the pin prompt for '{applicationId}'. Skipping.");
                    return;
                }

                // Any stored date counts as already prompted, whatever its value.
                if (registries.TryReadPinToTaskbarPromptDate(applicationId, out DateTime previousPromptUtc))
                {
                    logger.LogInfo($"{LogTag}: '{applicationId}' was already offered the pin prompt on {previousPromptUtc:o}. Skipping.");
                    return;
                }

                // ConfigureAwait(true) resumes on the captured context, so the logging and
                // registry write below run there.
                await taskbarPinningService.RequestPinCurrentAppIfNotPinnedAsync().ConfigureAwait(true);
                logger.LogDebug($"{LogTag}: '{applicationId}' pin request dispatched (fire-and-forget); the OS confirmation dialog is not awaited, so the app close is not blocked.");

                DateTime nowUtc = DateTime.UtcNow;
                // The date is written only after the request returns, so a request that throws
                // leaves no date and the next close tries again. A failed write is only logged, so
                // the prompt can be offered again.
                bool writeSucceeded = registries.TryWritePinToTaskbarPromptDate(applicationId, nowUtc);
                logger.LogInfo($"{LogTag}: recorded pin prompt date for '{applicationId}' = {nowUtc:o} (success={writeSucceeded}).");
            }
            catch (Exception ex)
            {
                logger.LogError($"{LogTag}: failed to offer pin to taskbar on close for '{applicationId}'.", ex);
                telemetry.SendException(ex, false);
            }
        }
    }
}
