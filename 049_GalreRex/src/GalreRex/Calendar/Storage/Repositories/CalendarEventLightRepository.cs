/*
 * Repository for CalendarEventLight rows. It overrides only instance creation and Id lookup, so
 * deletion and other operations use the BaseDbRepository behaviour.
 */
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Storage.Data;
namespace OfficeSuite.Calendar.Storage.Repositories
{
    public class CalendarEventLightRepository : BaseDbRepository<CalendarEventLight>
    {
        public CalendarEventLightRepository(IDbQueryExecutor queryExecutor) : base(queryExecutor)
        {
        }

        protected override CalendarEventLight CreateInstance() =>
            new CalendarEventLight();

        /// <summary>
        /// Builds an Id-equality query and returns the base FirstOrDefault result.
        /// </summary>
        public override CalendarEventLight Get(int id)
        {
            var query = new Query<CalendarEventLight>()
                .Where(e => e.Id == id);

            return FirstOrDefault(query);
        }
    }
}
