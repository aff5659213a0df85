/*
 * Sends a one-time "client installed" report to the BrivoVia API, guarded by a registry flag and a
 * named cross-process mutex. RequestSend checks ShouldSend, creates the mutex, goes on only if
 * this process created it, checks the flag again, and then asks subclasses for the installation id
 * and payload. It calls ClientInstalled and records that the call was made. Subclasses supply
 * GetInstallationId and GetPayload and may override ShouldSend, GetModule and the mutex name.
 * ServerUnavailableException is dropped silently, and any other exception is logged and sent to
 * telemetry.
 */
using System;
using System.Threading.Tasks;
using MiraLor;
using MiraLor.SingleSign;
using QuareFen.Configuration.Installer;
using QuareFen.Constants;
using QuareFen.Constants.AppInfo;
using QuareFen.Core;
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Extensions;
using QuareFen.Modules;
using QuareFen.BrivoVia;
using QuareFen.Telemetry;
using QuareFen.Windows;
using QuareFen.Wpf.Utils;
using MiraLor.TagManager.Providers.ABTests;
using MiraLor.WindowsStore;
using MiraLor.WindowsStore.Campaign;
using OfficeSuite.BrivoVia;
using OfficeSuite.BrivoVia.Data;
using OfficeSuite.BrivoVia.Exceptions;

namespace MiraLor.Utils.FirstStartUpDataProvider
{
    public abstract class ClientInstalledDataSender : IClientInstalledDataSender
    {
        protected readonly BrivoViaAppInfo brivoViaAppInfo;
        protected readonly IInstallDataRegistries installDataRegistries;

        private readonly ILogger logger;
        private readonly ITelemetry telemetry;
        private readonly IBrivoViaService brivoViaService;


        public ClientInstalledDataSender(BrivoViaAppInfo appInfo, IInstallDataRegistries installDataRegistries, ILogger logger, ITelemetry telemetry, IBrivoViaService brivoViaService)
        {
            brivoViaAppInfo = appInfo;
            this.installDataRegistries = installDataRegistries;
            this.logger = logger;
            this.telemetry = telemetry;
            this.brivoViaService = brivoViaService;
        }

        public async Task RequestSend()
        {
            try
            {
                CrossProcessSynchronizationMutex processGuard = null;

                // read this synchronously;
                // eliminates the need for any async call
                // that may pollute the init.
                if (ShouldSend(installDataRegistries))
                {
                    string name = GetProcessGuardName();
                    processGuard = new CrossProcessSynchronizationMutex(name);
                }
                
                using (processGuard)
                {
                    // A null guard (ShouldSend was false) and a mutex that already existed both
                    // end here, so only the process that created the mutex sends; using on a null
                    // guard is allowed and disposes nothing.
                    if (processGuard is not {CreatedNew: true}) 
                        return;

                    // reread the flag in case it changed drastically
                    // when waiting for singleton mutex
                    if (ShouldSend(installDataRegistries))
                    {
                        string installId = GetInstallationId();
                        ClientInstalledPayload payloadResult = await GetPayload();
                        await brivoViaService.Api.ClientInstalled(installId, payloadResult.Payload, System.Threading.CancellationToken.None);
                        // Reached only when ClientInstalled did not throw, so a failed call leaves
                        // the flag unrecorded for a later RequestSend to try again.
                        installDataRegistries.SetClientInstalledCalled();
                    }
                }
            }
            catch (ServerUnavailableException) { }
            catch (Exception ex)
            {
                logger.LogError($"ClientInstalled call failed: {ex}");
                telemetry.SendException(ex);
            }
        }

        protected abstract string GetInstallationId();

        protected virtual string GetModule()
        {
            return string.Empty;
        }

        protected abstract Task<ClientInstalledPayload> GetPayload();

        protected virtual bool ShouldSend(IInstallDataRegistries registries)
        {
            // Sends when the flag is missing or false: no stored value gives true, stored false
            // gives true, stored true gives false.
            return !registries.TryGetIsClientInstalledCalled(out bool isCalled) || !isCalled;
        }

        protected virtual string GetProcessGuardName()
        {
            // The default mutex name depends only on AppId, so all processes of the same app share
            // one guard.
            SynchronizationPrimitivesNames synchronizationPrimitivesNames = new(brivoViaAppInfo.AppId);
            return synchronizationPrimitivesNames.ClientInstalledMutexName;
        }
    }
}
