namespace QuareFen.BrivoVia
{
    /// <summary>
    /// The signed-in state of the account-service user, as the application start reads it after the
    /// login dialog.
    /// </summary>
    public interface IUser
    {
        bool IsLogged { get; }
    }
}
