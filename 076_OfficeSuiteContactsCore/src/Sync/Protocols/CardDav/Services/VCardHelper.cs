/*
 * Parses vCard text into a VCard object and turns any parse failure into a logged error plus a
 * null result.
 */
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.Contacts.VCardParser;
using OfficeSuite.Framework;

namespace OfficeSuite.Contacts.Core.Sync.Protocols.CardDav.Services;

internal static class VCardHelper
{
    /// <summary>
    /// Returns null instead of throwing on any exception from the parser. The full input text is
    /// written to the error log.
    /// </summary>
    public static VCard? LoadVCard(string vCard, ILogger logger)
    {
        try
        {
            return Deserializer.GetVCard(vCard);
        }
        catch (Exception ex)
        {
            logger.LogError($"vCard: {vCard}", ex);
            return null;
        }
    }
}
