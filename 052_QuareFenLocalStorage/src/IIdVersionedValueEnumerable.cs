/*
 * Narrows the id enumeration to StorageValue and adds the highest version id.
 */
namespace QuareFen.LocalStorage
{
    internal interface IIdVersionedValueEnumerable : IIdValueEnumerable<StorageValue>
    {
        long HighestVersionId { get; }
    }
}
