using System.Windows.Controls;

namespace MiraLor
{
    public class FileMenuControl : ContentControl
    {
        /// <summary>
        /// Defaults to true; set it to false to turn the home screen style off.
        /// </summary>
        public bool IsHomeScreenStyleEnabled { get; set; } = true;
    }
}
