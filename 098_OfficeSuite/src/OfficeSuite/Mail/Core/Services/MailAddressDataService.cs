/*
 * Keeps a table of mail addresses in the account store. Saving a batch inserts each
 * address-and-name pair not yet stored and revives any that were marked deleted. Deletion only
 * sets a flag and keeps the row, so a later save of the same pair restores it.
 */
using OfficeSuite.Mail.Core.ServiceInterfaces;
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Organizer.Core.Interfaces;

namespace OfficeSuite.Mail.Core.Services;

internal class MailAddressDataService : IMailAddressDataService
{
    private readonly IMailAccountDbContext storageContext;

    public MailAddressDataService(IMailAccountDbContext storageContext)
    {
        this.storageContext = storageContext;
    }

    public void SaveMailAddresses(IEnumerable<IEmailAddress> addressesToSave)
    {
        // The lookup uses both the address and the name, and a match that is not deleted is left
        // unchanged.
        foreach (IEmailAddress address in addressesToSave)
        {
            MailAddress? storageAddress = storageContext
                .MailAddresses
                .FindByAddressAndName(address.Address, address.Name)
                .FirstOrDefault();

            if (storageAddress == null)
            {
                storageAddress = new MailAddress { Address = address.Address, Name = address.Name };
                storageContext.MailAddresses.Insert(storageAddress);
            }
            else if (storageAddress.IsDeleted)
            {
                // Clearing the flag reuses the earlier row instead of inserting a second one for
                // the same pair.
                storageAddress.IsDeleted = false;
                storageContext.MailAddresses.Update(storageAddress);
            }
        }
    }

    public void MarkMailAddressAsDeleted(int mailAddressId)
    {
        // The int id is cast to ulong for Find, and an id with no row is silently ignored.
        MailAddress? address = storageContext.MailAddresses.Find((ulong)mailAddressId);

        if (address != null)
        {
            address.IsDeleted = true;
            storageContext.MailAddresses.Update(address);
        }
    }
}
