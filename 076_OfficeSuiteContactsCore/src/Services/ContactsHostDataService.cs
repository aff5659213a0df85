/*
 * Finds host settings by matching a host name against domain patterns in the "MailHostsData" XML
 * resource. Each matching AutoSetupAccount entry that has a carddav child becomes a
 * ContactsHostData with account type CardDav. The XML is streamed with XmlReader and loaded one
 * entry element at a time, and matches are yielded lazily. GetHostDataMatches turns them into a
 * list, so the resource is parsed in full once per call.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using OfficeSuite.Contacts.Common;
using OfficeSuite.Contacts.Common.DataTransfer;
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Organizer.Common.Interfaces;
using QuareFen;

namespace OfficeSuite.Contacts.Core.Services;

internal class ContactsHostDataService : IContactsHostDataService
{
    private readonly IResourceProvider resourceProvider;

    public ContactsHostDataService(IResourceProvider resourceProvider)
    {
        Guard.ArgumentIsNotNull(resourceProvider);
        this.resourceProvider = resourceProvider;
    }

    private IEnumerable<ContactsHostDataXml> ExtractHostDataMatches(string host)
    {
        using (var sr = new StringReader(resourceProvider.GetString("MailHostsData")))
        using (var reader = XmlReader.Create(sr))
        {
            // Moves onto the root element and then one node further, so the loop scans the root's
            // contents rather than the root itself.
            reader.MoveToContent();
            reader.Read();

            while (!reader.EOF)
            {
                if (reader.NodeType == XmlNodeType.Element && reader.Name == "AutoSetupAccount")
                {

                    // ReadFrom consumes the whole element and moves the reader past it, so the
                    // loop continues with the following sibling without another Read.
                    if (XNode.ReadFrom(reader) is XElement element)
                    {
                        var autoSetupDomainPattern = element.Attribute("autoSetupDomainPattern");
                        // Regex.IsMatch is unanchored, so a pattern matches anywhere in the host
                        // unless it anchors itself. Entries with a missing or empty pattern are
                        // skipped.
                        if (!string.IsNullOrEmpty(autoSetupDomainPattern?.Value) && Regex.IsMatch(host, autoSetupDomainPattern.Value))
                        {
                            if (element.Element("carddav") != null)
                            {
                                yield return new ContactsHostDataXml(element);
                            }
                        }
                    }
                }
                else
                {
                    // Other nodes are stepped over one at a time, so AutoSetupAccount elements are
                    // found at any depth below the root.
                    reader.Read();
                }
            }
        }
    }

    public IEnumerable<ContactsHostData> GetHostDataMatches(string contactsHost)
    {
        // Only the listed fields are copied, and the account type is always CardDav whatever the
        // entry holds.
        return ExtractHostDataMatches(contactsHost).Select(data => new ContactsHostData(data.HostName, data.NeedsPurposeForAddress, data.NeedsPurposeForPhone, data.SupportsOAuth, data.SupportsFolderManipulation, data.CustomInstantMessengerExtension, data.ReadonlyFolders, data.MaxEmailsCount, data.MaxAddressesCount, data.MaxPhonesCount, data.NeedsVcfInUniqueIdentifier, ContactsAccountType.CardDav)).ToList();
    }
}
