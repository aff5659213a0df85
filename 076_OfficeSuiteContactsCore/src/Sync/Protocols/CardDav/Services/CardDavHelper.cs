/*
 * Copies contact fields that are kept only on the client from one contact instance to another.
 */
using OfficeSuite.Contacts.Storage.Entities;

namespace OfficeSuite.Contacts.Core.Sync.Protocols.CardDav.Services;

internal static class CardDavHelper
{
    /// <summary>
    /// Only FileAs is copied, so all other fields keep the values from updated.
    /// </summary>
    public static void CopyNonSynchronizableProperties(Contact original, Contact updated)
    {
        updated.FileAs = original.FileAs;
    }
}
