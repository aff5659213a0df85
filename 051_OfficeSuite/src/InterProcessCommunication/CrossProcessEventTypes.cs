/*
 * Fixed long codes naming event kinds passed between processes; each constant has a distinct
 * value.
 */
namespace OfficeSuite.InterProcessCommunication;

public static class CrossProcessEventTypes
{
    /// <summary>
    /// Being const, these values are copied into calling assemblies when those assemblies are
    /// compiled.
    /// </summary>
    public const long BanderolSearchingStatusChanged = 1;
    public const long UpdateChannelChanged = 3;
    public const long ShutdownSignal = 4;
    public const long TorlatixConsumableUpdate = 5;
    public const long TextAIConsumableUpdate = 6;
}
