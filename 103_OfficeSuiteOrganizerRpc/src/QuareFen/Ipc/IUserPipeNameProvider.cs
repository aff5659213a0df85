namespace QuareFen.Ipc
{
    /// <summary>
    /// Turns a service's base name into the pipe name of the current user, so that the users of
    /// one machine never reach each other's services.
    /// </summary>
    public interface IUserPipeNameProvider
    {
        string GetUserPipeName(string name);
    }
}
