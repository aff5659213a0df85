namespace QuareFen.Diagnostics
{
    /// <summary>
    /// Tells whoever waits on this process's start (a test harness, a time measurement) that a
    /// named point of the start-up has been reached.
    /// </summary>
    public interface IStartupSignal
    {
        /// <summary>False when nobody waits for that point.</summary>
        bool TrySignal(string name);
    }
}
