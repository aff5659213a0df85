/*
 * Data context exposing four repositories (key-value application settings, accounts, signatures
 * and ignored email addresses) on top of the inherited data, attach and disposal contracts.
 */
using System;
using OfficeSuite.Organizer.Data;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Organizer.Storage.RepositoryInterfaces;

namespace OfficeSuite.Organizer.Storage.Data
{
    public interface IAppStoreDbContext : IDataContext, IDataSource, IAttachSource, IDisposable
    {
        public IKeyValueEntityRepository ApplicationSettings { get; }

        public IAccountRepository Accounts { get; }

        public ISignatureRepository Signatures { get; }

        public IIgnoredEmailAddressRepository IgnoredEmailAddresses { get; }
    }
}
