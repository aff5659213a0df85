/*
 * Gives an account database context an account settings repository that is built on first access
 * and reused afterwards.
 */
using System;

using GalreRex.Storage.Data;
using GalreRex.Storage.Interfaces;

namespace GalreRex.Organizer.Storage.Data
{
    public abstract class AccountDbContext : BaseDbContext
    {
        #region Lazy Repositories

        protected readonly Lazy<AccountSettingsRepository> accountSettingsRepositoryLazy;

        #endregion // Lazy Repositories

        #region Constructor

        public AccountDbContext(IConnectionReleaseHandle connectionHandle, IEntityMapProvider entityMapProvider) : base(connectionHandle, entityMapProvider)
        {
            // The repository receives this context, and Lazy's default thread-safe mode builds it
            // only once even if several threads read AccountSettings at the same time.
            accountSettingsRepositoryLazy = new Lazy<AccountSettingsRepository>(() => new AccountSettingsRepository(this));
        }

        #endregion // Constructor

        public AccountSettingsRepository AccountSettings
        {
            get
            {
                return accountSettingsRepositoryLazy.Value;
            }
        }
    }
}
