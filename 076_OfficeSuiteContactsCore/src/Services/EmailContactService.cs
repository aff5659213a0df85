/*
 * Returns the contacts whose stored email matches the given address, leaving out any whose
 * SyncFlag includes Deleted; ToList runs the query at once, so the caller gets a finished list.
 */
using OfficeSuite.Contacts.Core.Interfaces;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.Persistence;
using OfficeSuite.Organizer.Common.Enums;

namespace OfficeSuite.Contacts.Core.Services;

/// <inheritdoc />
internal class EmailContactService : IEmailContactService
{
    private readonly IContactsAccountDbContext dbContext;

    public EmailContactService(IContactsAccountDbContext dbContext)
    {
        this.dbContext = dbContext;
    }

    /// <inheritdoc />
    public IEnumerable<EmailContact> Search(string email) =>
        dbContext
            .Contacts
            .GetByEmail(email)
            .Where(c => !c.SyncFlag.HasFlag(SyncFlag.Deleted))
            .ToList();
}
