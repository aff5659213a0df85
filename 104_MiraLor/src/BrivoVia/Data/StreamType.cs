/*
 * Tells a File stream from a Thumb stream, numbered 0 and 1.
 */
namespace OfficeSuite.BrivoVia.Data
{
    public enum StreamType
    {
        File = 0,
        Thumb = 1,
    }
}
