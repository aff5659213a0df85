/*
 * Exposes the fixed application name "pdf" as a constant.
 */
namespace PDFApp.Utils
{
    public class DriveApplicationName
    {
        public const string Name = "pdf";
    }
}
