/*
 * Parses vCard text with the parser's Deserializer. Any exception is logged together with the raw
 * input, and the method returns null instead of throwing, so callers must check for null.
 */
using OfficeSuite.Contacts.VCardParser;
using OfficeSuite.Framework;

namespace OfficeSuite.Contacts.Core.Helpers
{
    internal static class VCardHelper
    {
        public static VCard LoadVCard(string vCard, ILogger logger)
        {
            try
            {
                return Deserializer.GetVCard(vCard);
            }
            catch (System.Exception ex)
            {
                logger.LogException(ex);
                logger.Log($"vCard: {vCard}");
                return null;
            }
        }
    } 
}
