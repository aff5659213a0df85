namespace QuareFen.Ipc
{
    /// <summary>
    /// Whether a pipe client can send calls.
    /// </summary>
    public enum PipeState
    {
        Disconnected,
        Connected
    }
}
