/*
 * Media source kinds: -1 is invalid, 0 is the temp-file kind, and Last is 1000.
 */
namespace DocumentLibrary
{
    public enum MediaSourceClassType
    {
        Invalid = -1,
        TempFileMediaSourceType = 0,
        Last = 1000
    }
}
