namespace MiraLor.Controls.FileMenuWindow
{
    /// <summary>
    /// Opens a file menu page at one of its options, by index.
    /// </summary>
    public class SubMenuItemParameters : IFileMenuItemParameters
    {
        public int SelectedOption { get; set; }
    }
}
