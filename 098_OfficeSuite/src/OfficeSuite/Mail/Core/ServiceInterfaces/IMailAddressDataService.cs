/*
 * Saves a batch of email addresses and marks a single address as deleted by its int id.
 */
using System.Collections.Generic;
using OfficeSuite.Organizer.Core.Interfaces;

namespace OfficeSuite.Mail.Core.ServiceInterfaces;

public interface IMailAddressDataService
{
    void SaveMailAddresses(IEnumerable<IEmailAddress> addressesToSave);

    void MarkMailAddressAsDeleted(int mailAddressId);
}
