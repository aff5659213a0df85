/*
 * Persists MailOperation entities through the shared base repository, supplying only how to create
 * instances and Id-based get and delete. Both operations build an Id-filtered query and pass it to
 * the base query methods.
 */
namespace OfficeSuite.Mail.Storage.Data
{
    using OfficeSuite.Storage.Data;

    using Storage.Entities;

    public class MailOperationRepository : BaseDbRepository<MailOperation>
    {
        #region Constructors

        public MailOperationRepository(IDbQueryExecutor queryExecutor)
            : base(queryExecutor)
        {
        }
        #endregion

        #region Protected Methods

        protected override MailOperation CreateInstance()
        {
            return new MailOperation();
        }
        #endregion

        #region Public Methods

        public override void Delete(MailOperation entity)
        {
            Query<MailOperation> query = new Query<MailOperation>().Where(x => x.Id == entity.Id);
            // No query overload is declared in this class, so this runs the base query delete,
            // keyed only on Id.
            this.Delete(query);
        }

        public override MailOperation Get(int id)
        {
            Query<MailOperation> query = new Query<MailOperation>().Where(m => m.Id == id);
            // Gives the first operation whose Id matches, or the default when no row matches.
            return this.FirstOrDefault(query);
        }
        #endregion
    }
}
