/*
 * Hosts service objects on local named pipes under one shared base address, keeping each host that
 * opens so Shutdown can close them together.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using OfficeSuite.Ipc;

namespace OfficeSuite.Mail.Ipc {
    public class ServiceManager {
        List<ServiceHost> serviceHosts = new List<ServiceHost>();

        public static Uri BaseAddress { get; } = new Uri("net.pipe://localhost/OfficeSuite");

        public void StartService(IService service, Type serviceType, string serviceAddress) {
            ServiceHost serviceHost = new ServiceHost(service, BaseAddress);
            try {
                serviceHost.AddServiceEndpoint(serviceType, new NetNamedPipeBinding(NetNamedPipeSecurityMode.None), serviceAddress);
                serviceHost.Open();
            } catch {
                // Aborting discards a host that failed to configure or open, and the rethrow means
                // it is never tracked.
                serviceHost.Abort();
                throw;
            }
            // Only hosts that opened are listed for Shutdown.
            serviceHosts.Add(serviceHost);
        }

        public void Shutdown() {
            foreach (ServiceHost serviceHost in serviceHosts) {
                serviceHost.Close();
                ((IDisposable)serviceHost)?.Dispose();
            }
        }
    }
}
