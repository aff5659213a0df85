using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using OfficeSuite.Contacts.VCardParser.Models;
using OfficeSuite.Contacts.VCardParser.Processors;
using OfficeSuite.Contacts.VCardParser.Types;

namespace OfficeSuite.Contacts.VCardParser;

/// <summary>Reads vCard 2.1, 3.0 and 4.0 text (RFC 2426, RFC 6350) into <see cref="VCard"/>s.</summary>
public static class Deserializer
{
    private static readonly string[] DateFormats =
    {
        "yyyy-MM-dd", "yyyyMMdd", "yyyy-MM-ddTHH:mm:ssZ", "yyyyMMddTHHmmssZ", "yyyy-MM-ddTHH:mm:ss", "yyyyMMddTHHmmss", "--MMdd", "--MM-dd"
    };

    /// <summary>The first card of the text; a text with no BEGIN:VCARD ... END:VCARD throws.</summary>
    public static VCard GetVCard(string content)
    {
        return GetVCards(content).FirstOrDefault() ?? throw new FormatException("The text holds no vCard.");
    }

    public static IEnumerable<VCard> GetVCards(string content)
    {
        var result = new List<VCard>();
        List<string> cardLines = null;
        foreach (var line in Unfold(content))
        {
            if (line.Equals("BEGIN:VCARD", StringComparison.OrdinalIgnoreCase))
            {
                cardLines = new List<string> { line };
            }
            else if (cardLines != null)
            {
                cardLines.Add(line);
                if (line.Equals("END:VCARD", StringComparison.OrdinalIgnoreCase))
                {
                    result.Add(Parse(cardLines));
                    cardLines = null;
                }
            }
        }
        return result;
    }

    private static IEnumerable<string> Unfold(string content)
    {
        var text = (content ?? string.Empty).Replace("\r\n", "\n").Replace("\r", "\n");
        var current = new StringBuilder();
        foreach (var line in text.Split('\n'))
        {
            if (line.Length > 0 && (line[0] == ' ' || line[0] == '\t'))
            {
                current.Append(line, 1, line.Length - 1);
                continue;
            }
            if (current.Length > 0)
            {
                yield return current.ToString();
            }
            current.Clear().Append(line.TrimEnd());
        }
        if (current.Length > 0)
        {
            yield return current.ToString();
        }
    }

    private static VCard Parse(List<string> lines)
    {
        var card = new VCard { OriginalString = string.Join("\r\n", lines) };
        var emails = new List<Email>();
        var telephones = new List<Telephone>();
        var addresses = new List<Address>();
        var impps = new List<Impp>();
        var urls = new List<string>();
        var extensions = new List<CustomExtension>();

        foreach (var line in lines.Skip(1).Take(lines.Count - 2))
        {
            var colon = IndexOfUnquoted(line, ':');
            if (colon <= 0)
            {
                continue;
            }
            var nameParts = SplitUnquoted(line.Substring(0, colon), ';');
            var key = nameParts[0];
            var parameters = nameParts.Skip(1).ToArray();
            var rawValue = line.Substring(colon + 1);
            var values = SplitValue(rawValue, ';');
            var text = Unescape(rawValue);

            switch (key.ToUpperInvariant())
            {
                case "VERSION":
                    card.Version = rawValue == "2.1" ? VCardVersion.V2_1 : rawValue == "4.0" ? VCardVersion.V4 : VCardVersion.V3;
                    break;
                case "UID": card.UniqueIdentifier = text; break;
                case "FN": card.FormattedName = text; break;
                case "N":
                    card.LastName = PropertyParameters.At(values, 0);
                    card.FirstName = PropertyParameters.At(values, 1);
                    card.MiddleName = PropertyParameters.At(values, 2);
                    card.Prefix = PropertyParameters.At(values, 3);
                    card.Suffix = PropertyParameters.At(values, 4);
                    break;
                case "NICKNAME": card.NickName = text; break;
                case "KIND": card.Kind = ParseKind(text); break;
                case "CLASS": card.Classification = ParseClassification(text); break;
                case "GENDER": card.Gender = ParseGender(values.FirstOrDefault()); break;
                case "ORG":
                    card.Organization = OrganizationProcessor.GetOrganization(parameters, values);
                    card.OrganizationalUnit = OrganizationProcessor.GetOrganizationalUnit(parameters, values);
                    break;
                case "TITLE": card.Title = TitleProcessor.GetTitle(parameters, values); break;
                case "BDAY": card.Birthday = ParseDate(text); break;
                case "NOTE": card.Note = text; break;
                case "TZ": card.TimeZoneString = text; break;
                case "CATEGORIES": card.Categories = SplitValue(rawValue, ','); break;
                case "FBURL": card.FbUrl = text; break;
                case "PHOTO": card.Photo = ParsePhoto(parameters, rawValue); break;
                case "EMAIL": emails.Add(EmailsProcessor.GetEmail(parameters, values)); break;
                case "TEL": telephones.Add(TelephonesProcessor.GetTelephone(parameters, values)); break;
                case "ADR": addresses.Add(AddressesProcessor.GetAddress(parameters, values, card.Version)); break;
                case "IMPP": impps.Add(ImppsProcessor.GetImpp(parameters, values)); break;
                case "URL": urls.Add(text); break;
                default:
                    extensions.Add(new CustomExtension { Key = key, AdditionalKeyMembers = parameters, Values = values, OriginalString = line });
                    break;
            }
        }

        card.Emails = emails;
        card.Telephones = telephones;
        card.Addresses = addresses;
        card.Impps = impps;
        card.Urls = urls;
        card.CustomExtensions = extensions;
        return card;
    }

    private static Kind ParseKind(string value)
    {
        switch (value.ToLowerInvariant())
        {
            case "group": return Kind.Group;
            case "org": return Kind.Organization;
            case "location": return Kind.Location;
            default: return Kind.Contact;
        }
    }

    private static ClassificationType ParseClassification(string value)
    {
        switch (value.ToUpperInvariant())
        {
            case "PUBLIC": return ClassificationType.Public;
            case "PRIVATE": return ClassificationType.Private;
            case "CONFIDENTIAL": return ClassificationType.Confidential;
            default: return ClassificationType.None;
        }
    }

    private static Gender ParseGender(string value)
    {
        switch ((value ?? string.Empty).ToUpperInvariant())
        {
            case "M": return Gender.Male;
            case "F": return Gender.Female;
            case "O": return Gender.Other;
            case "N": return Gender.None;
            case "U": return Gender.Unknown;
            default: return Gender.Unspecified;
        }
    }

    private static DateTime? ParseDate(string value)
    {
        return DateTime.TryParseExact(value, DateFormats, CultureInfo.InvariantCulture,
            DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var date)
            ? date
            : (DateTime?)null;
    }

    /// <summary>Embedded as ENCODING=b (3.0) or BASE64 (2.1) with TYPE, or as a data: URI (4.0); otherwise a URL.</summary>
    private static Photo ParsePhoto(string[] parameters, string value)
    {
        if (value.StartsWith("data:", StringComparison.OrdinalIgnoreCase))
        {
            var comma = value.IndexOf(',');
            var mediaType = value.Substring(5, Math.Max(0, comma - 5)).Split(';')[0];
            return new Photo(true, mediaType.Substring(mediaType.IndexOf('/') + 1).ToLowerInvariant(), value.Substring(comma + 1));
        }
        var encoding = PropertyParameters.GetValue(parameters, "ENCODING")
                       ?? parameters.FirstOrDefault(p => p.Equals("BASE64", StringComparison.OrdinalIgnoreCase));
        var type = PropertyParameters.GetType(parameters)?.ToLowerInvariant();
        return new Photo(encoding != null, type, value);
    }

    private static int IndexOfUnquoted(string text, char separator)
    {
        var quoted = false;
        for (var i = 0; i < text.Length; i++)
        {
            if (text[i] == '"')
            {
                quoted = !quoted;
            }
            else if (text[i] == separator && !quoted)
            {
                return i;
            }
        }
        return -1;
    }

    private static string[] SplitUnquoted(string text, char separator)
    {
        var parts = new List<string>();
        int index;
        while ((index = IndexOfUnquoted(text, separator)) >= 0)
        {
            parts.Add(text.Substring(0, index));
            text = text.Substring(index + 1);
        }
        parts.Add(text);
        return parts.ToArray();
    }

    /// <summary>Splits at the separators that no backslash escapes, and unescapes each part.</summary>
    private static string[] SplitValue(string value, char separator)
    {
        var parts = new List<string>();
        var current = new StringBuilder();
        for (var i = 0; i < value.Length; i++)
        {
            if (value[i] == '\\' && i + 1 < value.Length)
            {
                current.Append(value[i]).Append(value[++i]);
            }
            else if (value[i] == separator)
            {
                parts.Add(Unescape(current.ToString()));
                current.Clear();
            }
            else
            {
                current.Append(value[i]);
            }
        }
        parts.Add(Unescape(current.ToString()));
        return parts.ToArray();
    }

    private static string Unescape(string value)
    {
        var result = new StringBuilder(value.Length);
        for (var i = 0; i < value.Length; i++)
        {
            if (value[i] == '\\' && i + 1 < value.Length)
            {
                var next = value[++i];
                result.Append(next == 'n' || next == 'N' ? '\n' : next);
            }
            else
            {
                result.Append(value[i]);
            }
        }
        return result.ToString();
    }
}
