/*
 * Runs a given service instance behind a named-pipe endpoint and tracks whether it is running.
 * Start builds the host from the configured addresses, opens it, logs every listen URI and sets
 * Started. Close shuts the host down and clears the flag.
 */
using System;
using System.ServiceModel;
using QuareFen.Core.Contracts.Interfaces;
using MiraLor.WCF;

namespace SynchronizerApp.WCF
{
    public class SynchronizerServiceHost
    {
        private readonly ILogger logger;
        private readonly IServiceConguration configuration;

        private ServiceHost host;

        public SynchronizerServiceHost(IServiceConguration configuration, ILogger logger)
        {
            this.configuration = configuration;
            this.logger = logger;
        }

        public bool Started { get; private set; }

        public void Start(object singletonInstance)
        {
            if (Started)
                throw new InvalidOperationException("already stared");

            // A new ServiceHost is built on each start because a closed WCF host cannot be
            // reopened.
            host = new ServiceHost(singletonInstance, new Uri(configuration.BaseAddress));
            try
            {
                host.AddServiceEndpoint(typeof(ITelreZoService), new NetNamedPipeBinding(), configuration.EndPointAddress);
                host.Open();
            }
            catch
            {
                // Aborting a failed host and rethrowing leaves Started false, so Start can be
                // called again.
                host.Abort();
                throw;
            }

            logger.LogInfo("Notification Service started. Available in following endpoints");
            foreach (var endpoint in host.Description.Endpoints)
            {
                logger.LogInfo(endpoint.ListenUri.AbsoluteUri);
            }
            Started = true;
        }

        public void Close()
        {
            if (!Started)
                throw new InvalidOperationException("already stopped");

            // Close shuts down the host and its endpoint.
            host.Close();

            Started = false;
            logger.LogInfo("Notification Service stopped");
        }
    }
}
