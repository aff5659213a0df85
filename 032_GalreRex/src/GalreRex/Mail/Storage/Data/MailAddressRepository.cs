/*
 * Reads and deletes stored mail addresses through the shared base repository, adding only instance
 * creation, delete by entity and lookup by id.
 */
using OfficeSuite.Mail.Storage.Data;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Storage.Data;

namespace OfficeSuite.Mail.Storage.Data
{
    public class MailAddressRepository : BaseDbRepository<MailAddress>
    {
        #region cTor

        public MailAddressRepository ( IDbQueryExecutor queryExecutor )
            : base(queryExecutor) { }

        #endregion

        #region IDbRepository<MailAddress>

        protected override MailAddress CreateInstance()
        {
            return new MailAddress();
        }

        /// <summary>
        /// Only the entity's Id is used to select the row to delete.
        /// </summary>
        public override void Delete(MailAddress entity)
        {
            Query<MailAddress> query = new Query<MailAddress>()
                .Where(x => x.Id == entity.Id);
            Delete(query);
        }

        public override MailAddress Get(int id)
        {
            Query<MailAddress> query = new Query<MailAddress>().Where(m => m.Id == id);

            return FirstOrDefault(query);
        }

        #endregion
    }
}
