/*
 * Adapts a supplied delegate into a factory for calendar account database contexts. The class
 * holds no state beyond that delegate. Each Create variant only decides which
 * ContextCreationOptions value is passed in; opening and configuring the context is left entirely
 * to the delegate.
 */
using OfficeSuite.Organizer.Storage;
using System;

namespace OfficeSuite.Calendar.Storage.Persistance
{
    class CalendarAccountDbContextFactory : IDbContextFactory2<ICalendarAccountDbContext>
    {
        private readonly Func<ContextCreationOptions, ICalendarAccountDbContext> contextFactory;

        public CalendarAccountDbContextFactory(Func<ContextCreationOptions, ICalendarAccountDbContext> contextFactory)
        {
            this.contextFactory = contextFactory;
        }

        public ICalendarAccountDbContext Create(ContextCreationOptions options)
        {
            return contextFactory(options);
        }

        public ICalendarAccountDbContext Create()
        {
            // Passes the type's default value rather than a new instance, so the delegate must
            // handle that default.
            return contextFactory(default(ContextCreationOptions));
        }

        public ICalendarAccountDbContext CreateReadOnly()
        {
            // Sets only ReadOnly; every other option keeps its initializer value.
            return contextFactory(new ContextCreationOptions() { ReadOnly = true });
        }
    }
}
