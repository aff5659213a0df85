/*
 * Hosts a supplied service object over a named-pipe endpoint and tracks whether it is running.
 * Start builds the ServiceHost from the configured base address, adds the INotificationService
 * endpoint, opens it and logs each listen URI. Close shuts the host down. The started flag makes
 * Start and Close alternate, and a call in the wrong order throws InvalidOperationException.
 */
using System;
using System.ServiceModel;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.WCF;

namespace SynchronizerApp.WCF
{
    public class NotificationServiceHost
    {
        private readonly ILogger logger;
        private readonly IServiceConguration configuration;
        private ServiceHost host;
        private bool started = false;
        public NotificationServiceHost(IServiceConguration configuration, ILogger logger)
        {
            this.configuration = configuration;
            this.logger = logger;
        }

        /// <summary>
        /// Passing an instance makes WCF reuse it for every call, which requires
        /// InstanceContextMode.Single on its type.
        /// </summary>
        public void Start(object singletonInstance)
        {

            if (started)
            {
                throw new InvalidOperationException("already stared");
            }

            host = new System.ServiceModel.ServiceHost(singletonInstance, new Uri(configuration.BaseAddress));
            try
            {
                host.AddServiceEndpoint(typeof(INotificationService), new NetNamedPipeBinding(), configuration.EndPointAddress);
                host.Open();
            }
            catch
            {
                // Abort discards the half-opened host, and started stays false, so Start can be
                // called again.
                host.Abort();
                throw;
            }
            logger.LogInfo("Notification Service started. Available in following endpoints");
            foreach (var endpoint in host.Description.Endpoints)
            {
                logger.LogInfo(endpoint.ListenUri.AbsoluteUri);
            }
            started = true;
        }

        public void Close()
        {
            if (!started)
            {
                throw new InvalidOperationException("already stopped");
            }
            host.Close();
            started = false;
            logger.LogInfo("Notification Service stopped");
        }
    }
}
