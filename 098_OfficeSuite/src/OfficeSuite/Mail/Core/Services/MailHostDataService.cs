/*
 * Looks up mail server settings for an email host in an XML resource named "MailHostsData". Each
 * AutoSetupAccount element whose autoSetupDomainPattern regex matches the host is wrapped in
 * EmailHostDataXml. Each match is then turned into a MailHostData, with enum and port fields
 * parsed from their strings. The XML is streamed with XmlReader and read again on every lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using OfficeSuite.Mail.Common.DataTransfer;
using OfficeSuite.Mail.Common.Enums;
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Organizer.Common.Interfaces;
using QuareFen;

namespace OfficeSuite.Mail.Core.Services
{
    internal class MailHostDataService : IMailHostDataService
    {
        readonly IResourceProvider resourceProvider;

        public MailHostDataService(IResourceProvider resourceProvider)
        {
            Guard.ArgumentIsNotNull(resourceProvider);

            this.resourceProvider = resourceProvider;
        }

        public IEnumerable<MailHostData> GetMailHostDataMatches(string emailHost)
        {
            var matches = ExtractHostDataMatches(emailHost);
            // Enum.Parse and int.Parse throw on a string that names no member or is not a number,
            // so one bad entry among the matches makes the whole call throw.
            var result = matches.Select(data => new MailHostData
            {
                AccountType = (MailAccountType)Enum.Parse(typeof(MailAccountType), data.Type),
                IncomingSecureConnection = (MailSecureSocketOptions)Enum.Parse(typeof(MailSecureSocketOptions), data.Incoming.Security),
                IncomingServerPort = int.Parse(data.Incoming.Port),
                IncomingServerAddress = data.Incoming.Server,
                IncomingServerRequiresDomain = data.Incoming.RequiresDomain,
                OutgoingServerAddress = data.Outgoing.Server,
                OutgoingSecureConnection = (MailSecureSocketOptions)Enum.Parse(typeof(MailSecureSocketOptions), data.Outgoing.Security),
                OutgoingServerPort = int.Parse(data.Outgoing.Port),
                OutgoingServerRequiresDomain = data.Outgoing.RequiresDomain,
                MailHost = data.HostName,
                SupportsOAuth = data.SupportsOAuth,
                SaveSent = data.SaveSent,
                ExcludeFolders = data.ExcludeFolders,
                Priority = data.Priority
            });

            // ToArray runs the lazy iterator right away, so the reader is opened and disposed
            // within this call and parse errors surface here rather than in the caller's loop.
            return result.ToArray();
        }

        IEnumerable<EmailHostDataXml> ExtractHostDataMatches(string host)
        {
            using (var reader = XmlReader.Create(new StringReader(resourceProvider.GetString("MailHostsData"))))
            {
                reader.MoveToContent();
                // After MoveToContent lands on the root element, this Read steps inside it, so the
                // loop scans the root's children instead of the root itself.
                reader.Read();

                while (!reader.EOF)
                {
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == "AutoSetupAccount")
                    {
                        // ReadFrom consumes the whole element and leaves the reader on the
                        // following node, which is why this branch does not call Read; doing so
                        // would skip a sibling.
                        var element = XNode.ReadFrom(reader) as XElement;

                        if (element != null)
                        {
                            var domainPattern = element.Attribute("autoSetupDomainPattern");

                            // Entries with a missing or empty pattern never match. IsMatch finds
                            // the pattern anywhere in the host unless the pattern is anchored.
                            if (!string.IsNullOrEmpty((string?)domainPattern) && new Regex((string)domainPattern!).IsMatch(host))
                            {
                                yield return new EmailHostDataXml(element, host);
                            }
                        }
                    }
                    else
                    {
                        reader.Read();
                    }
                }
            }
        }

        /// <summary>
        /// Collects every AutoSetupAccount entry eagerly, with no pattern check, and passes the
        /// fixed string "host" as the host.
        /// </summary>
        IEnumerable<EmailHostDataXml> ReadAllMailHostDatas()
        {
            List<EmailHostDataXml> result = new();
            using (var reader = XmlReader.Create(new StringReader(resourceProvider.GetString("MailHostsData"))))
            {
                reader.MoveToContent();
                reader.Read();

                while (!reader.EOF)
                {
                    if (reader.NodeType == XmlNodeType.Element && reader.Name == "AutoSetupAccount")
                    {
                        var element = XNode.ReadFrom(reader) as XElement;
                        result.Add(new EmailHostDataXml(element, "host"));
                    }
                    else
                    {
                        reader.Read();
                    }
                }
            }

            return result;
        }
    }
}
