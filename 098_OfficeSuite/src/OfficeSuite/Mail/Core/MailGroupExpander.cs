/*
 * Flattens recipient lists by replacing group entries with their member addresses, for two address
 * models: the mail layer's MailMessageAddress hierarchy and the organizer's IEmailAddress. Stored
 * group references are resolved through the application's GetGroupEmailAddresses by account and
 * group id. Inline MailMessageAddressGroup instances already carry their members and are unpacked
 * directly. Both ExpandAddresses methods are lazy iterators, so group lookups run only while the
 * result is enumerated, and they run again on each new enumeration.
 */
namespace OfficeSuite.Mail.Core;

using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Mail.Core.Interfaces;
using OfficeSuite.Organizer.Core;
using OfficeSuite.Organizer.Core.Exceptions;
using OfficeSuite.Organizer.Core.Interfaces;

internal class MailGroupExpander : IMailGroupExpander
{
    private readonly IApplication application;

    public MailGroupExpander(IApplication application)
    {
        this.application = application;
    }

    public IEnumerable<MailMessageAddress> ExpandGroup(MailMessageAddressGroupReference addressGroupRef)
    {
        // Members with a null or empty Address are dropped before conversion, so a group whose
        // members all lack an address expands to nothing.
        return application
            .GetGroupEmailAddresses(addressGroupRef.Account, addressGroupRef.Id)
            .Where(x => !string.IsNullOrEmpty(x.Address))
            .Select(x => new MailMessageAddress(x.Address, x.Name));
    }

    public IEnumerable<MailMessageAddress> ExpandAddresses(IEnumerable<MailMessageAddress> addresses)
    {
        // A null list gives an empty sequence instead of throwing; as an iterator, this check runs
        // on the first MoveNext, not at the call.
        if (addresses == null)
        {
            yield break;
        }

        foreach (var address in addresses)
        {
            // Group entries are replaced in place by their members, so order is kept: [a, group{b,
            // c}, d] yields a, b, c, d.
            if (address is MailMessageAddressGroupReference addressGroupRef)
            {
                foreach (var groupAddress in ExpandGroup(addressGroupRef))
                {
                    yield return groupAddress;
                }
                continue;
            }

            if (address is MailMessageAddressGroup addressGroup)
            {
                // Members are yielded as stored, so a group nested inside an inline group is
                // passed on without being expanded.
                foreach (var groupAddress in addressGroup.Addresses)
                {
                    yield return groupAddress;
                }
                continue;
            }

            yield return address;
        }
    }

    public IEnumerable<OfficeSuite.Organizer.Core.Interfaces.IEmailAddress> ExpandGroup(OfficeSuite.Organizer.Core.Interfaces.IEmailAddressGroup addressGroup)
    {
        return application
            .GetGroupEmailAddresses(addressGroup.Account, addressGroup.GroupId)
            .Where(x => !string.IsNullOrEmpty(x.Address))
            .Select(x => new OfficeSuite.Organizer.Core.EmailAddress
            {
                Address = x.Address,
                Name = x.Name
            });
    }

    public IEnumerable<OfficeSuite.Organizer.Core.Interfaces.IEmailAddress> ExpandAddresses(IEnumerable<OfficeSuite.Organizer.Core.Interfaces.IEmailAddress> addresses)
    {
        if (addresses == null)
        {
            yield break;
        }

        foreach (var address in addresses)
        {
            // Only groups with an account and a positive GroupId are expanded; any other group is
            // yielded unchanged as the group object itself.
            if (address is OfficeSuite.Organizer.Core.Interfaces.IEmailAddressGroup addressGroup && addressGroup.Account != null && addressGroup.GroupId > 0)
            {
                foreach (var groupAddress in ExpandGroup(addressGroup))
                {
                    yield return groupAddress;
                }
                continue;
            }

            yield return address;
        }
    }
}
