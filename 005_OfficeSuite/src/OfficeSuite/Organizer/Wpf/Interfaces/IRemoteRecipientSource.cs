namespace OfficeSuite.Organizer.Wpf.Interfaces
{
    /// <summary>
    /// A recipient source that asks a server; its searches run after the local ones, under a time limit.
    /// </summary>
    public interface IRemoteRecipientSource : IRecipientSource
    {
    }
}
