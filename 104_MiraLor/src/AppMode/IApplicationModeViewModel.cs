namespace MiraLor.AppMode
{
    /// <summary>
    /// The application mode as the windows, file menu and dialogs bind to it: the same entitlement
    /// state and view mode as IApplicationMode.
    /// </summary>
    public interface IApplicationModeViewModel : IApplicationMode
    {
    }
}
