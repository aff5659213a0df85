/*
 * Pairs an Initialize step with a flag that reports whether initialization has happened.
 */
namespace QuareFen.Configuration.Core;

internal interface IInitializable
{
    bool IsInitialized { get; }

    void Initialize();
}
