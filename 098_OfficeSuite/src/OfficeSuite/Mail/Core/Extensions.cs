/*
 * Tests whether a message part's media type and subtype match any pair in a given list. Three
 * overloads accept stored message parts, MailKit body structure parts and MimeKit entities. Each
 * one reads the type and subtype from its source and passes them to one shared comparer.
 */
using MailKit;
using MimeKit;
using OfficeSuite.Mail.Storage.Entities;

namespace OfficeSuite.Mail.Core;

public static class Extensions
{
    public static bool MatchAnyMimeType(this MailMessagePart messagePart, string[][] mimeTypes) => MatchAnyMimeTypeInternal(messagePart.ContentMediaType, messagePart.ContentMediaSubType, mimeTypes);

    public static bool MatchAnyMimeType(this BodyPartBasic bodyPart, string[][] mimeTypes) => MatchAnyMimeTypeInternal(bodyPart.ContentType.MediaType, bodyPart.ContentType.MediaSubtype, mimeTypes);

    public static bool MatchAnyMimeType(this MimeEntity mimeEntity, string[][] mimeTypes) => MatchAnyMimeTypeInternal(mimeEntity.ContentType.MediaType, mimeEntity.ContentType.MediaSubtype, mimeTypes);

    /// <summary>
    /// Each inner array is a pair: index 0 holds the media type and index 1 the subtype. An empty
    /// outer array returns false.
    /// </summary>
    private static bool MatchAnyMimeTypeInternal(string mediaType, string mediaSubtype, string[][] mimeTypes)
    {
        var matchesAnyMimeType = false;

        foreach (var mime in mimeTypes)
        {
            // Both comparisons ignore case, so "Text"/"HTML" matches {"text", "html"}.
            if (string.Compare(mediaType, mime[0], true) == 0 && string.Compare(mediaSubtype, mime[1], true) == 0)
            {
                matchesAnyMimeType = true;
                break;
            }
        }

        return matchesAnyMimeType;
    }
}
