namespace QuareFen.Core.Contracts.Interfaces
{
    /// <summary>
    /// A class whose static Warmup reads its values ahead of first real use.
    /// </summary>
    public interface IWarmupParticipant
    {
    }
}
