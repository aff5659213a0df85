/*
 * Repository of index entities addressed by ulong ids, with batch insert and delete, a content
 * update per entity, an existence check and a listing of all ids.
 */
using System.Collections.Generic;
using OfficeSuite.Organizer.Storage.Entities;

namespace OfficeSuite.Organizer.Storage.Interfaces
{
    public interface IIndexEntityRepository<T> where T: IndexEntity
    {
        public IReadOnlyList<ulong> GetAllIds();

        public void Insert(IReadOnlyList<T> items);

        public void Delete(IReadOnlyList<ulong> ids);

        public void Update(ulong entityId, string content);

        public bool Exists(ulong entityId);
    }
}
