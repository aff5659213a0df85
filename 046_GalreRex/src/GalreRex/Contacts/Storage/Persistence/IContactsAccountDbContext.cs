/*
 * Defines the contacts data context: it exposes one repository per stored entity set, from folders
 * and principals to contacts, their detail rows, groups and the operation queue, and raises events
 * when contacts or groups are deleted.
 */
using OfficeSuite.Organizer.Data;
using OfficeSuite.Contacts.Storage.Repositories;
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Contacts.Storage.RepositoryInterfaces;

namespace OfficeSuite.Contacts.Storage.Persistence
{
    public interface IContactsAccountDbContext : IDataContext
    {
        IFolderRepository Folders { get; }
        IUserPrincipalRepository UserPrincipals { get; }
        IContactMinDataRepository ContactsMinData { get; }
        IGroupMinDataRepository GroupMinData { get; }
        IContactEmailRepository ContactEmails { get; }
        IContactAddressRepository ContactAddresses { get; }
        IContactTelephoneRepository ContactTelephones { get; }
        IContactUrlRepository ContactUrls { get; }
        IContactRepository Contacts { get; }
        IContactInstantMessengerRepository ContactInstantMessengers { get; }
        IGroupRepository Groups { get; }
        IGroupContactRepository GroupContacts { get; }
        IOperationQueueRepository OperationQueue { get; }

        void ExecuteSqlWithPragma(string pragmaBeforeSql, string sqlMigration, string pragmaAfterSql);

        /// <summary>
        /// Deletion events pass the removed items as read-only lists, full Contact entities for
        /// contacts but only GroupMinData for groups.
        /// </summary>
        event EventHandler<IReadOnlyList<Contact>> ContactsDeleted;
        event EventHandler<IReadOnlyList<GroupMinData>> GroupsDeleted;
    }
}
