/*
 * String key-value store; lookup reports success as a bool and hands back the value through an out
 * parameter.
 */
namespace OfficeSuite.Organizer.Storage.Interfaces
{
    public interface IKeyValueEntityRepository
    {
        bool TryFindByKey(string key, out string value);

        void InsertOrUpdate(string key, string value);

        void DeleteByKey(string key);
    }
}
