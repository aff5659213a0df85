/*
 * Hosts the TelreZo service and the shell context menu service on named-pipe endpoints, each taken
 * from one of the supplied configurations. Start opens the TelreZo host first, then the context
 * menu host, and sets Started only once both are open; Close shuts them down in the same order.
 * Each of the two throws InvalidOperationException unless Started is in the opposite state, so
 * calls must alternate.
 */
using System;
using System.ServiceModel;
using QuareFen.Core.Contracts.Interfaces;
using Synchronizer.WCF.Contracts;

namespace Synchronizer.WCF.Services
{
    public class ServicesHost
    {
        private readonly ILogger logger;
        private readonly IServicesConfigurations configurations;
        private readonly ITelreZoService telreZoService;
        private readonly IContextMenuService contextMenuService;

        private ServiceHost telreZoHost;
        private ServiceHost contextMenuHost;

        public ServicesHost(
            IServicesConfigurations configurations,
            ILogger logger,
            ITelreZoService telreZoService,
            IContextMenuService contextMenuService)
        {
            this.configurations = configurations;
            this.logger = logger;
            this.telreZoService = telreZoService;
            this.contextMenuService = contextMenuService;
        }

        public bool Started { get; private set; }

        public void Start()
        {
            if (Started)
            {
                throw new InvalidOperationException("already started");
            }

            // The given objects are hosted as singletons, which WCF allows only when their service
            // behaviour uses InstanceContextMode.Single.
            telreZoHost = new ServiceHost(telreZoService, new Uri(configurations.TelreZo.BaseAddress));
            telreZoHost.AddServiceEndpoint(typeof(ITelreZoService), new NetNamedPipeBinding(), configurations.TelreZo.EndPointAddress);
            telreZoHost.Open();
            LogServiceStarted("TelreZo", telreZoHost);

            try
            {
                contextMenuHost = new ServiceHost(contextMenuService, new Uri(configurations.ShellContextMenu.BaseAddress));
                contextMenuHost.AddServiceEndpoint(typeof(IContextMenuService), new NetNamedPipeBinding(), configurations.ShellContextMenu.EndPointAddress);
                contextMenuHost.Open();
                LogServiceStarted("ShellContextMenu", contextMenuHost);
            }
            catch
            {
                // If the second host fails, both are aborted so no pipe stays open while Started
                // is false, and the error is rethrown.
                contextMenuHost?.Abort();
                telreZoHost.Abort();
                throw;
            }

            Started = true;
        }

        private void LogServiceStarted(string serviceName, ServiceHost host)
        {
            logger.LogInfo($"{serviceName} service started. Available in following endpoints");
            // Logs one line per endpoint, with its full listen URI.
            foreach (var apiEndpoint in host.Description.Endpoints)
            {
                logger.LogInfo(apiEndpoint.ListenUri.AbsoluteUri);
            }
        }

        public void Close()
        {
            if (!Started)
            {
                throw new InvalidOperationException("already stopped");
            }

            telreZoHost.Close();
            logger.LogInfo("TelreZo service stopped");

            contextMenuHost.Close();
            logger.LogInfo("ShellContextMenu service stopped");

            Started = false;
        }
    }
}
