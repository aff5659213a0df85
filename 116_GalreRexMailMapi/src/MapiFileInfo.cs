/*
 * Holds the file system path of one attachment taken from a MAPI file descriptor.
 */
namespace GalreRex.Mail.Mapi
{
    public class MapiFileInfo
    {
        public string FilePath;
    }
}
