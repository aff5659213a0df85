/*
 * Keeps the list of ignored email addresses in the app database, plus a cached copy of it.
 * GetIgnoredEmailAddresses loads the table into the cache on first use. Adding and removing write
 * to the database and then clear the cache, so the next read reloads it. Every method locks on the
 * cache object, so reads and writes do not interleave.
 */
using System.Collections.Generic;
using System.Linq;
using OfficeSuite.Framework;
using OfficeSuite.Organizer.Core.Interfaces;
using OfficeSuite.Organizer.Storage.Cache;
using OfficeSuite.Organizer.Storage.Data;
using OfficeSuite.Organizer.Storage.Entities;
using OfficeSuite.Organizer.Storage.Interfaces;
using OfficeSuite.Storage.Cache;

namespace OfficeSuite.Organizer.Core.Services
{
    public class IgnoredEmailAddressesService : IIgnoredEmailAddressesService
    {
        private readonly IAppStoreDbContext dbContext;
        private readonly DataCache<IIgnoredEmailAddresses> cache;

        public IgnoredEmailAddressesService(IAppStoreDbContext dbContext, DataCache<IIgnoredEmailAddresses> cache)
        {
            this.dbContext = dbContext;
            this.cache = cache;
        }

        public IIgnoredEmailAddresses GetIgnoredEmailAddresses()
        {
            // A cleared cache counts as empty, so this is where reloads after changes happen.
            lock (cache)
            {
                if (cache.IsEmpty)
                {
                    cache.Set(new IgnoredEmailAddresses(dbContext.IgnoredEmailAddresses.AsEnumerable().ToList()));
                }

                return cache.Data;
            }
        }

        public void AddIgnoredEmailAddresses(IEnumerable<IEmailAddress> emailAddresses)
        {
            // The lock is reentrant, so calling GetIgnoredEmailAddresses inside it does not
            // deadlock.
            lock (cache)
            {
                try
                {
                    var cachedAddresses = GetIgnoredEmailAddresses();

                    var addressesToInsert = new List<IgnoredEmailAddress>();
                    foreach (var address in emailAddresses)
                    {
                        // Only the cached list is checked, matching on name and address together,
                        // so two equal entries in the same input are both inserted.
                        if (!cachedAddresses.Contains(address.Name, address.Address))
                        {
                            addressesToInsert.Add(new IgnoredEmailAddress {DisplayName = address.Name, Email = address.Address});
                        }
                    }

                    dbContext.IgnoredEmailAddresses.Insert(addressesToInsert);
                }
                finally
                {
                    // Cleared in finally, so even after a failed insert the next read goes back to
                    // the database.
                    cache.Clear();
                }
            }
        }

        public void RemoveIgnoredEmailAddresses(IEnumerable<IEmailAddress> emailAddresses)
        {
            lock (cache)
            {
                try
                {
                    foreach (var address in emailAddresses)
                    {
                        // Each address is looked up by display name and email, and its matches are
                        // deleted one address at a time; an exception stops the loop but still
                        // clears the cache.
                        var ignoredAddresses = dbContext.IgnoredEmailAddresses.FindByDisplayNameAndEmail(address.Name, address.Address);
                        dbContext.IgnoredEmailAddresses.Delete(ignoredAddresses);
                    }
                }
                finally
                {
                    cache.Clear();
                }
            }
        }
    }
}
