/*
 * Exposes a single flag telling whether premium mode applies.
 */
namespace MiraLor.AppMode
{
    public interface IIsPremium
    {
        bool IsPremium { get; }
    }
}
