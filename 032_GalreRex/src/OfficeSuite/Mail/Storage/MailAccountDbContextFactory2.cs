/*
 * Hands out mail account contexts by passing an option set to a supplied delegate, which does all
 * the actual construction.
 */
using LinqToDB;
using LinqToDB.Mapping;
using OfficeSuite.Mail.Storage.Models;
using OfficeSuite.Organizer.Common.Data;
using OfficeSuite.Organizer.Storage;
using OfficeSuite.Organizer.Storage.Linqtodb;
using OfficeSuite.Organizer.Storage.Mappers;
using OfficeSuite.Organizer.Storage.Models;
using OfficeSuite.Storage.Interfaces;
using System;

namespace OfficeSuite.Mail.Storage
{
    internal class MailAccountDbContextFactory2 : IDbContextFactory2<IMailAccountDbContext>
    {
        private readonly Func<ContextCreationOptions, IMailAccountDbContext> contextFactory;

        public MailAccountDbContextFactory2(Func<ContextCreationOptions, IMailAccountDbContext> contextFactory)
        {
            this.contextFactory = contextFactory;
        }

        public IMailAccountDbContext Create(ContextCreationOptions options)
        {
            return contextFactory(options);
        }

        public IMailAccountDbContext Create()
        {
            // No options are filled in, so the delegate decides what a default option set means.
            return contextFactory(default(ContextCreationOptions));
        }

        public IMailAccountDbContext CreateReadOnly()
        {
            // Only the ReadOnly option is set, and the delegate decides how to honor it.
            return contextFactory(new ContextCreationOptions { ReadOnly = true });
        }
    }
}
