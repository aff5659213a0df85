/*
 * Contract for returning a copy of an object, covariant in T.
 */
namespace Synchronizer.Common
{
    public interface ICopy<out T>
    {
        T Copy();
    }
}
