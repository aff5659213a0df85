/*
 * Wraps a delegate as the factory for calendar account index contexts, in the same way as the
 * account context factory. All construction work happens inside the delegate. The three Create
 * methods differ only in the ContextCreationOptions they pass.
 */
using OfficeSuite.Organizer.Storage;
using System;

namespace OfficeSuite.Calendar.Storage.Persistance
{
    class CalendarAccountIndexDbContextFactory : IDbContextFactory2<ICalendarAccountIndexDbContext>
    {
        private readonly Func<ContextCreationOptions, ICalendarAccountIndexDbContext> contextFactory;

        public CalendarAccountIndexDbContextFactory(Func<ContextCreationOptions, ICalendarAccountIndexDbContext> contextFactory)
        {
            this.contextFactory = contextFactory;
        }

        public ICalendarAccountIndexDbContext Create(ContextCreationOptions options)
        {
            return contextFactory(options);
        }

        public ICalendarAccountIndexDbContext Create()
        {
            // The delegate receives default(ContextCreationOptions), which is not the same as a
            // freshly constructed options object.
            return contextFactory(default(ContextCreationOptions));
        }

        public ICalendarAccountIndexDbContext CreateReadOnly()
        {
            // Requests a read-only context by setting only the ReadOnly flag.
            return contextFactory(new ContextCreationOptions() { ReadOnly = true });
        }
    }
}
