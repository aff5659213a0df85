namespace MiraLor.Controls.FileMenuWindow.Info
{
    /// <summary>
    /// Represents location property for a Local/Cloud file.
    /// </summary>
    public class LocationViewModel : FileMenuInfoPropertyViewModel
    {
        /// <summary>
        /// Stays false unless a derived view model sets it.
        /// </summary>
        public bool IsCloudFile { get; protected set; } = false;
    }
}
