namespace QuareFen.Account.Authorization
{
    /// <summary>
    /// Opens the sign-in flows' pages in the user's browser; only the common registrations name it.
    /// </summary>
    public interface IBrowserLauncher
    {
    }

    /// <summary>
    /// The browser launcher of the desktop programs.
    /// </summary>
    public class ShellBrowserLauncher : IBrowserLauncher
    {
    }
}
