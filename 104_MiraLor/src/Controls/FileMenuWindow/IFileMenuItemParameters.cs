namespace MiraLor.Controls.FileMenuWindow
{
    /// <summary>
    /// Parameters handed to a file menu page before it is activated.
    /// </summary>
    public interface IFileMenuItemParameters
    {
    }
}
