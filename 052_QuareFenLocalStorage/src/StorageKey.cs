/*
 * Immutable key record tying a numeric Id to its CategoryId and Name, all set once in the
 * constructor.
 */
namespace QuareFen.LocalStorage
{
    internal class StorageKey
    {
        public StorageKey(long id, long categoryId, string name)
        {
            Id = id;
            CategoryId = categoryId;
            Name = name;
        }
        public long Id { get; }
        public long CategoryId { get; }
        public string Name { get; }
    }
}
