/*
 * Supplies SQLite connections to one account's contacts database by specialising the shared
 * organizer connection pool. The base pool does the pooling itself. This subclass only says where
 * the database files live and how a new connection is opened, and resolves both through the stored
 * account and the Contact database context.
 */
using OfficeSuite.Contacts.Storage.Functions;
using OfficeSuite.Contacts.VCardParser;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Organizer.Storage.Pooling;
using OfficeSuite.Storage;
using System;
using System.Collections.Generic;
using System.Data.SQLite;

namespace OfficeSuite.Contacts.Storage.Persistence
{
    internal class ContactsAccountStoreConnectionPool : DbConnectionPool, IContactsAccountStoreConnectionPool
    {
        private readonly Organizer.Common.Data.Account account;

        /// <summary>
        /// The change observer handed to the base is always built for AccountType.DavServer,
        /// whatever kind of account is passed in. The account field is assigned only after the base
        /// constructor returns.
        /// </summary>
        public ContactsAccountStoreConnectionPool(Organizer.Common.Data.Account account,
                                            ILogger logger,
                                            IDbConnectionProvider connectionProvider,
                                            IStorageFileProvider storageFileProvider,
                                            Func<AccountType, IDbChangeObserver> observerFactory,
                                            IEnumerable<Organizer.Storage.Functions.IDbFunction> functions)
            : base(logger, connectionProvider, storageFileProvider, observerFactory(AccountType.DavServer), functions)
        {
            this.account = account;
        }

        protected override SQLiteConnection CreateNewConnection(DbConnectionParams dbParams, IDbChangeObserver dbChangeObserver)
        {
            var connection = connectionProvider.GetAccountStoreConnection(account, Organizer.Storage.Enums.DbContextType.Contact, dbParams, dbChangeObserver);
            // The cast uses as, so a provider connection that is not a SQLiteConnection comes back
            // as null rather than throwing.
            return connection as SQLiteConnection;
        }

        protected override string GetStorageDirectoryName()
        {
            return storageFileProvider.GetFolderFullPath(account);
        }

        protected override IEnumerable<string> GetStorageFileNames()
        {
            // The file names depend only on the Contact context and not on the account, so every
            // account folder holds the same set of names.
            return storageFileProvider.GetStorageFileNames(Organizer.Storage.Enums.DbContextType.Contact);
        }
    }
}
