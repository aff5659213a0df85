/*
 * Builds candidate server configurations from static tables without any network access. For each
 * server type in StaticData.KnownHostnames, each hostname prefix is joined to the address's
 * domain, and each resulting host is paired with every port listed for that type in
 * StaticData.KnownPorts. The cancellation token is not used, and the result comes back as an
 * already completed task.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using OfficeSuite.Framework;
using OfficeSuite.Mail.AutoConfiguration.Interfaces;
using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Mail.AutoConfiguration.Sources
{
    internal class HeuristicAutoConfigurationSource : IAutoConfigurationSource
    {
        private readonly ILogger logger;

        public HeuristicAutoConfigurationSource(ILogger logger)
        {
            this.logger = logger;
        }

        /// <summary>
        /// For each server type, the count is the number of prefixes times the total number of
        /// ports across its socket types; nothing is filtered or deduplicated, and the order
        /// follows the tables' enumeration order.
        /// </summary>
        public Task<IEnumerable<ServerConfiguration>> DiscoverAsync(EmailAddress email,
                                                                    CancellationToken cancellationToken)
        {
            var configurations = new List<ServerConfiguration>();
            string domainName = email.Domain;

            foreach (var knownHostnames in StaticData.KnownHostnames)
            {
                ServerType serverType = knownHostnames.Key;
                string[] hostnames = knownHostnames.Value;

                foreach (string url in GenerateUrls(hostnames, domainName))
                {
                    foreach (var knownPorts in StaticData.KnownPorts[serverType])
                    {
                        SocketType socketType = knownPorts.Key;
                        int[] ports = knownPorts.Value;

                        foreach (int port in ports)
                        {
                            configurations.Add(new ServerConfiguration(serverType, url, port, socketType));
                        }
                    }
                }
            }

            return Task.FromResult(configurations as IEnumerable<ServerConfiguration>);
        }

        private IEnumerable<string> GenerateUrls(IEnumerable<string> hostnames, string domainName)
        {
            var urls = new List<string>();

            foreach (string hostname in hostnames)
            {
                // Plain concatenation: prefix "imap" and domain "example.com" give
                // "imap.example.com", with no check that the host exists.
                urls.Add(hostname + "." + domainName);
            }

            return urls;
        }
    }
}
