/*
 * Delegate that maps one value to a new reference-type value.
 */
namespace Synchronizer.Core.Data
{
    public delegate TNew DataExtractor<in T, out TNew>(T data)
    where TNew : class;
}
