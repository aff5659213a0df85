/*
 * Fetches an ISP database XML document for the address from the URL supplied by
 * IServerConfigurationUrl and turns its incoming and outgoing server entries into configurations.
 * DiscoverAsync gets the response from GetIspdbResponseAsync and, on a success status, passes the
 * body stream to ParseServerConfigurations. That method finds the emailProvider element and hands
 * each server element to TryParseServerConfiguration. Entries that cannot be parsed are skipped,
 * and any request or XML error is logged and yields an empty list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using OfficeSuite.Framework;
using OfficeSuite.Mail.AutoConfiguration.Interfaces;
using OfficeSuite.Mail.Common.Enums;

namespace OfficeSuite.Mail.AutoConfiguration.Sources
{
    internal class IspdbAutoConfigurationSource : IIspdbAutoConfigurationSource
    {
        private readonly ILogger logger;
        private readonly Func<HttpClient> httpClientFactory;
        private readonly IServerConfigurationUrl serverConfigurationUrl;

        public IspdbAutoConfigurationSource(ILogger logger,
                                            Func<HttpClient> httpClientFactory,
                                            IServerConfigurationUrl serverConfigurationUrl)
        {
            this.logger = logger;
            this.httpClientFactory = httpClientFactory;
            this.serverConfigurationUrl = serverConfigurationUrl;
        }

        /// <summary>
        /// A non-success status returns an empty list without logging. AddRange runs only after the
        /// whole document parses, so an XML error leaves the list empty rather than partly filled.
        /// </summary>
        public async Task<IEnumerable<ServerConfiguration>> DiscoverAsync(EmailAddress email,
                                                                          CancellationToken cancellationToken)
        {
            var configurations = new List<ServerConfiguration>();

            try
            {
                using HttpResponseMessage response = await GetIspdbResponseAsync(email, cancellationToken);

                if (response.IsSuccessStatusCode == true)
                {
                    using Stream stream = await response.Content.ReadAsStreamAsync();
                    configurations.AddRange(ParseServerConfigurations(stream));
                }
            }
            catch (Exception exp)
            {
                logger.LogInfo($"IspdbAutoConfigurationSource.DiscoverAsync: {exp.Message}");
            }

            return configurations;
        }

        private async Task<HttpResponseMessage> GetIspdbResponseAsync(EmailAddress email,
                                                                      CancellationToken cancellationToken)
        {
            string uri = serverConfigurationUrl.GetUrl(email);
            using HttpClient client = httpClientFactory();
            // This request stops when the caller's token is cancelled; otherwise it runs until the
            // client's own timeout.
            return await client.GetAsync(uri, cancellationToken);
        }

        private IEnumerable<ServerConfiguration> ParseServerConfigurations(Stream stream)
        {
            var serverConfigurations = new List<ServerConfiguration>();
            // The provider element is found anywhere in the document by local name, so its
            // namespace does not matter; if there is none, the result is empty.
            XElement root = XDocument.Load(stream).Descendants().FirstOrDefault(x => x.Name.LocalName == "emailProvider");

            if (root != null)
            {
                // Only direct children are examined, and they are matched by name with no
                // namespace, unlike the provider lookup above.
                foreach (XElement server in root.Elements().Where(e => e.Name == "incomingServer" || e.Name == "outgoingServer"))
                {
                    if (TryParseServerConfiguration(server, out ServerConfiguration serverConfiguration))
                    {
                        serverConfigurations.Add(serverConfiguration);
                    }
                }
            }

            return serverConfigurations;
        }

        /// <summary>
        /// Maps one server element. Every failure below throws into the empty catch, so a bad
        /// element is skipped instead of aborting the whole parse.
        /// </summary>
        private bool TryParseServerConfiguration(XElement server,
                                                 out ServerConfiguration serverConfiguration)
        {
            bool isParsed = false;
            serverConfiguration = null;

            try
            {
                ServerType serverType = ServerType.Imap;
                // A missing type attribute throws here, and the entry is skipped.
                string typeValue = server.Attribute("type").Value;

                switch (typeValue)
                {
                    case "imap":
                        serverType = ServerType.Imap;
                        break;
                        
                    case "pop3":
                        serverType = ServerType.Pop3;
                        break;
                        
                    case "smtp":
                        serverType = ServerType.Smtp;
                        break;

                    default:
                        // A type other than lower-case imap, pop3 or smtp rejects the entry, so
                        // the initial Imap value above is never used for an unknown type.
                        throw new ArgumentOutOfRangeException("serverType");
                }

                // A missing hostname gives null, and the entry is still accepted.
                string hostname = GetElementValue(server, "hostname");
                // A missing or non-numeric port makes int.Parse throw, which skips the entry.
                int port = int.Parse(GetElementValue(server, "port"));
                SocketType socketType;
                string socketTypeValue = GetElementValue(server, "socketType");

                // Matching is case-sensitive, and any other value, including a missing element,
                // falls back to Plain, so "ssl" becomes Plain. Type "imap", port "993" and
                // socketType "SSL" give an Imap, 993, SSL configuration.
                switch (socketTypeValue)
                {
                    case "SSL":
                        socketType = SocketType.SSL;
                        break;
                        
                    case "STARTTLS":
                        socketType = SocketType.STARTTLS;
                        break;
                        
                    case "plain":
                        socketType = SocketType.Plain;
                        break;
                        
                    default:
                        socketType = SocketType.Plain;
                        break;
                }

                serverConfiguration = new ServerConfiguration(serverType, hostname, port, socketType);
                isParsed = true;
            }
            catch (Exception)
            {
            }

            return isParsed;
        }

        private string GetElementValue(XElement node, string name)
        {
            // Looks up the child in the server element's own namespace and returns null when it is
            // absent.
            return node.Element(node.Name.Namespace + name)?.Value;
        }
    }
}
