/*
 * Holds a single constant application name string for other code.
 */
namespace PDFCommon.Utils
{
    public class DriveApplicationName
    {
        public const string Name = "pdfs";
    }
}
