/*
 * Stores failed outbox messages through the shared base repository. Of the overrides here, only
 * instance creation and delete by entity do work, while Update and Get by id throw
 * NotImplementedException.
 */
using System;
using System.Linq;
using OfficeSuite.Mail.Storage.Entities;
using OfficeSuite.Storage.Data;

namespace OfficeSuite.Mail.Storage.Data
{
    public class FailedOutboxMessageRepository : BaseDbRepository<FailedOutboxMessage>
    {
        #region cTor

        public FailedOutboxMessageRepository (IDbQueryExecutor queryExecutor)
            : base(queryExecutor) { }

        #endregion

        #region IDbRepository<FailedOutboxMessage>

        protected override FailedOutboxMessage CreateInstance()
        {
            return new FailedOutboxMessage();
        }

        public override void Update(FailedOutboxMessage entity)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Only the entity's Id selects the row to delete, so the entity's other fields play no
        /// part.
        /// </summary>
        public override void Delete(FailedOutboxMessage entity)
        {
            Query<FailedOutboxMessage> query = new Query<FailedOutboxMessage>()
                .Where(x => x.Id == entity.Id);
            Delete(query);
        }

        public override FailedOutboxMessage Get(int id)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
