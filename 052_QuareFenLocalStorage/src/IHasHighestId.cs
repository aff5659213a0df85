/*
 * Exposes a highest id, which the id-keyed enumerations below also report.
 */
namespace QuareFen.LocalStorage
{
    internal interface IHasHighestId
    {
        long HighestId { get; }
    }
}
