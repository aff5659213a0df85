/*
 * Records embedded-tab startup state as NotRequested, Embedded or Failed, numbered 0 to 2.
 */
namespace MiraLor
{
    internal enum EmbeddedTabStartup
    {
        NotRequested = 0,
        Embedded = 1,
        Failed = 2,
    }
}
