using QuareFen;

namespace PowerPoint.Utils
{
    /// <summary>
    /// Class used for getting supported extensions.
    /// </summary>
    public static class SlidesSupportedExtensions
    {
        /// <summary>
        /// Supported Slide Extensions.
        /// </summary>
        public static readonly string[] AllSupportedExtensions = {
            ".pptx",
            ".ppt",
            ".pptm",
            ".ppsx",
            ".ppsm",
            ".potx",
            ".pot",
            ".potm",
            ".pps",
            ".odp",
            ".key"
        };
    }
}
