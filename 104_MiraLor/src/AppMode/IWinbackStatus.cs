/*
 * Read-only contract that reports whether winback is currently active.
 */
namespace MiraLor.AppMode
{
    public interface IWinbackStatus
    {
        bool IsInWinback { get; }
    }
}
