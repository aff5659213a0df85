/*
 * Hosts services over local named pipes under one net.pipe base address. Each StartService call
 * builds a ServiceHost around either a ready instance or a service type, adds one endpoint with
 * UnboundedNetNamedBinding, and opens it. Only hosts that open without error are kept, and
 * Shutdown later closes and disposes those.
 */
namespace OfficeSuite.Ipc
{
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using System.Xml;

    /// <summary>
    /// Service lifecycle management
    /// </summary>
    public class ServiceManager
    {
        private readonly Uri baseAddress;
        private readonly List<ServiceHost> serviceHosts = new List<ServiceHost>();

        public ServiceManager(string baseAddressSuffix)
        {
            this.baseAddress = new Uri("net.pipe://localhost" + baseAddressSuffix);
        }

        /// <summary>
        /// Register and start a service implementation in a ServiceHost.
        /// </summary>
        /// <param name="service">Service implementation</param>
        /// <param name="implementedContract">Interface the service endpoint exposes</param>
        /// <param name="serviceAddress">Endpoint address the service will bind to</param>
        public void StartService(IService service, Type implementedContract, string serviceAddress)
        {
            // This overload hosts the given object as a singleton, which WCF accepts only when the
            // service type is marked InstanceContextMode.Single.
            var serviceHost = new ServiceHost(service, this.baseAddress);
            this.AddServiceEndpoint(serviceHost, implementedContract, serviceAddress);
        }

        public void StartService(Type serviceType, Type implementedContract, string serviceAddress)
        {
            var serviceHost = new ServiceHost(serviceType, this.baseAddress);
            this.AddServiceEndpoint(serviceHost, implementedContract, serviceAddress);
        }

        private void AddServiceEndpoint(ServiceHost serviceHost, Type implementedContract, string serviceAddress)
        {
            try
            {
                serviceHost.AddServiceEndpoint(implementedContract, new UnboundedNetNamedBinding(), serviceAddress);
                serviceHost.Open();
            }
            catch
            {
                // Abort drops a half-opened host without waiting, and because the add below is
                // skipped, Shutdown never touches it.
                serviceHost.Abort();
                throw;
            }
            this.serviceHosts.Add(serviceHost);
        }

        public void Shutdown()
        {
            foreach (ServiceHost serviceHost in this.serviceHosts)
            {
                serviceHost.Close();
                (serviceHost as IDisposable)?.Dispose();
            }
        }
    }

    /// <summary>
    /// Netpipe binding with relaxed quotas and an unlimited receive timeout.
    /// </summary>
    public class UnboundedNetNamedBinding : NetNamedPipeBinding
    {
        /// <summary>
        /// Security is off and the receive timeout is unlimited, so idle sessions are not dropped.
        /// Size limits and reader quotas are raised to int.MaxValue so large messages and strings
        /// are not rejected.
        /// </summary>
        public UnboundedNetNamedBinding() : base(NetNamedPipeSecurityMode.None)
        {
            this.ReceiveTimeout = TimeSpan.MaxValue;
            this.MaxReceivedMessageSize = int.MaxValue;
            this.MaxBufferSize = int.MaxValue;
            this.MaxBufferPoolSize = int.MaxValue;

            this.ReaderQuotas = new XmlDictionaryReaderQuotas
            {
                MaxArrayLength = int.MaxValue,
                MaxStringContentLength = int.MaxValue,
            };
        }
    }
}
