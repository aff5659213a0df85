/*
 * Loads and deletes ignored email address entities by Id through Query filters and the base
 * repository helpers.
 */
using GalreRex.Organizer.Storage.Entities;
using GalreRex.Storage.Data;
using GalreRex.Storage.Interfaces;

namespace GalreRex.Organizer.Storage.Data
{
    public class IgnoredEmailAddressRepository : BaseDbRepository<IgnoredEmailAddress>
    {
        private readonly IEntityMapProvider entityMapProvider;

        public IgnoredEmailAddressRepository(IDbQueryExecutor queryExecutor, IEntityMapProvider entityMapProvider)
            : base(queryExecutor)
        {
            this.entityMapProvider = entityMapProvider;
        }

        /// <summary>
        /// Builds an Id filter and hands it to the base Delete. Rows with other Ids are untouched.
        /// </summary>
        public override void Delete(IgnoredEmailAddress entity)
        {
            var query = new Query<IgnoredEmailAddress>()
                .Where(c => c.Id == entity.Id);

            Delete(query);
        }

        /// <summary>
        /// Returns the first match for the Id through FirstOrDefault, so an unknown Id gives the
        /// default result.
        /// </summary>
        public override IgnoredEmailAddress Get(int id)
        {
            var query = new Query<IgnoredEmailAddress>()
                .Where(c => c.Id == id);

            return FirstOrDefault(query);
        }

        protected override IgnoredEmailAddress CreateInstance()
        {
            return new IgnoredEmailAddress();
        }
    }
}
