/*
 * Repository for attendee rows that supplies the base class with a fresh entity and builds
 * Id-based queries for deletion and lookup.
 */
using OfficeSuite.Calendar.Storage.Entities;
using OfficeSuite.Storage.Data;

namespace OfficeSuite.Calendar.Storage.Repositories
{
    public class AttendeeRepository : BaseDbRepository<CalendarAttendee>
    {
        public AttendeeRepository(IDbQueryExecutor queryExecutor) : base(queryExecutor)
        {
        }

        protected override CalendarAttendee CreateInstance() =>
            new CalendarAttendee();

        /// <summary>
        /// Deletion matches on Id alone, so the entity's other field values do not matter.
        /// </summary>
        public override void Delete(CalendarAttendee entity)
        {
            var query = new Query<CalendarAttendee>()
                .Where(c => c.Id == entity.Id);

            Delete(query);
        }

        /// <summary>
        /// Returns whatever the base FirstOrDefault gives for the first row with this Id.
        /// </summary>
        public override CalendarAttendee Get(int id)
        {
            var query = new Query<CalendarAttendee>()
                .Where(c => c.Id == id);

            return FirstOrDefault(query);
        }
    }
}
