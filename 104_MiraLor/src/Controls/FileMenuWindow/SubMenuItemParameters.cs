namespace MiraLor.Controls.FileMenuWindow
{
    /// <summary>
    /// Opens a file menu page at one of its options, by index.
    /// </summary>
    public class SubMenuItemParameters : IFileMenuItemParameters
    {
        public SubMenuItemParameters()
        {
        }

        /// <summary>The Open page at the given place.</summary>
        public SubMenuItemParameters(OpenSubType openSubType)
        {
            SelectedOption = (int)openSubType;
        }

        public int SelectedOption { get; set; }
    }

    /// <summary>
    /// The places of the Open page, by their index in its list (FileMenuOpenViewModel's options): the recent files
    /// first, then, after a separator, the drive.
    /// </summary>
    public enum OpenSubType
    {
        Recent = 0,
        MyCloud = 2,
    }
}
