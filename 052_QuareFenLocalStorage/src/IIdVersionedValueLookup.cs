/*
 * Adds a membership test by id to the versioned id enumeration.
 */
namespace QuareFen.LocalStorage
{
    internal interface IIdVersionedValueLookup : IIdVersionedValueEnumerable
    {
        bool Contains(long id);
    }
}
