/*
 * Repository for LightContact rows built on the generic base repository, which gets new entities
 * from CreateInstance.
 */
using OfficeSuite.Contacts.Storage.Entities;
using OfficeSuite.Storage.Data;

namespace OfficeSuite.Contacts.Storage.Repositories
{
    public class LightContactRepository : BaseDbRepository<LightContact>, ILightContactRepository
    {
        public LightContactRepository(IDbQueryExecutor queryExecutor)
                    : base(queryExecutor)
        {
        }

        protected override LightContact CreateInstance()
        {
            return new LightContact();
        }

        public override void Delete(LightContact entity)
        {
            // Only the Id is matched, so no other field of the passed entity affects which row is
            // deleted.
            var query = new Query<LightContact>().Where(c => c.Id == entity.Id);
            Delete(query);
        }

        public override LightContact Get(int id)
        {
            var query = new Query<LightContact>().Where(c => c.Id == id);
            // Returns the first row whose Id matches, using the base FirstOrDefault.
            return FirstOrDefault(query);
        }
    }
}
