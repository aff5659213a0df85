/*
 * Enumerates three author types: OfficeSuite, Windows and Custom.
 */
using MiraLor.Banderols.UI;

namespace MiraLor
{
    public enum AuthorType
    {
        OfficeSuite,
        Windows,
        Custom,
    }
}
