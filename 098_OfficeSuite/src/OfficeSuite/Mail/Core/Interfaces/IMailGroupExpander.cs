/*
 * Expands address groups into member addresses in two parallel forms: MailMessageAddress with
 * group references, and IEmailAddress with groups. Each form has an overload that expands a whole
 * address sequence.
 */
using System.Collections.Generic;
using OfficeSuite.Organizer.Core.Interfaces;

namespace OfficeSuite.Mail.Core.Interfaces;

internal interface IMailGroupExpander
{
    IEnumerable<MailMessageAddress> ExpandGroup(MailMessageAddressGroupReference addressGroupRef);
    IEnumerable<MailMessageAddress> ExpandAddresses(IEnumerable<MailMessageAddress> addresses);
    IEnumerable<IEmailAddress> ExpandGroup(IEmailAddressGroup addressGroup);
    IEnumerable<IEmailAddress> ExpandAddresses(IEnumerable<IEmailAddress> addresses);
}
