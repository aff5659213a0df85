using System.Collections.Generic;
using System.Linq;
using System.Text;
using OfficeSuite.Contacts.VCardParser.Models;
using OfficeSuite.Contacts.VCardParser.Types;

namespace OfficeSuite.Contacts.VCardParser.Serializer;

/// <summary>Writes a <see cref="VCard"/> as vCard text in its <see cref="VCard.Version"/> (3.0 or 4.0), CRLF line ends.</summary>
public static class VCardSerializer
{
    public static string Serialize(VCard vCard)
    {
        var v4 = vCard.Version == VCardVersion.V4;
        var builder = new StringBuilder();
        builder.Append("BEGIN:VCARD\r\n").Append(v4 ? "VERSION:4.0\r\n" : "VERSION:3.0\r\n");
        AppendText(builder, "UID", vCard.UniqueIdentifier);
        if (vCard.Kind != Kind.Contact)
        {
            builder.Append("KIND:").Append(vCard.Kind == Kind.Organization ? "org" : vCard.Kind.ToString().ToLowerInvariant()).Append("\r\n");
        }
        if (vCard.Classification != ClassificationType.None)
        {
            builder.Append("CLASS:").Append(vCard.Classification.ToString().ToUpperInvariant()).Append("\r\n");
        }
        builder.Append("FN:").Append(Escape(vCard.FormattedName)).Append("\r\n");
        builder.Append("N:").Append(Structured(vCard.LastName, vCard.FirstName, vCard.MiddleName, vCard.Prefix, vCard.Suffix)).Append("\r\n");
        AppendText(builder, "NICKNAME", vCard.NickName);
        if (vCard.Gender != Gender.Unspecified)
        {
            builder.Append("GENDER:").Append(vCard.Gender == Gender.Unknown ? "U" : vCard.Gender.ToString().Substring(0, 1)).Append("\r\n");
        }
        if (!string.IsNullOrEmpty(vCard.Organization) || !string.IsNullOrEmpty(vCard.OrganizationalUnit))
        {
            builder.Append("ORG:").Append(Structured(vCard.Organization, vCard.OrganizationalUnit)).Append("\r\n");
        }
        AppendText(builder, "TITLE", vCard.Title);
        if (vCard.Birthday.HasValue)
        {
            builder.Append("BDAY:").Append(vCard.Birthday.Value.ToString("yyyy-MM-dd")).Append("\r\n");
        }
        AppendText(builder, "NOTE", vCard.Note);
        AppendText(builder, "TZ", vCard.TimeZoneString);
        if (vCard.Categories != null && vCard.Categories.Any())
        {
            builder.Append("CATEGORIES:").Append(string.Join(",", vCard.Categories.Select(Escape))).Append("\r\n");
        }
        AppendText(builder, "FBURL", vCard.FbUrl);
        if (vCard.Photo != null && !string.IsNullOrEmpty(vCard.Photo.Contents))
        {
            if (!vCard.Photo.IsEmbedded)
            {
                builder.Append("PHOTO;VALUE=uri:").Append(vCard.Photo.Contents);
            }
            else if (v4)
            {
                builder.Append("PHOTO:data:image/").Append(vCard.Photo.Extension).Append(";base64,").Append(vCard.Photo.Contents);
            }
            else
            {
                builder.Append("PHOTO;ENCODING=b;TYPE=").Append(vCard.Photo.Extension?.ToUpperInvariant()).Append(':').Append(vCard.Photo.Contents);
            }
            builder.Append("\r\n");
        }
        foreach (var email in vCard.Emails ?? Enumerable.Empty<Email>())
        {
            builder.Append("EMAIL").Append(Parameters(email.Type, email.Preference, v4)).Append(':').Append(Escape(email.EmailAddress)).Append("\r\n");
        }
        foreach (var telephone in vCard.Telephones ?? Enumerable.Empty<Telephone>())
        {
            builder.Append("TEL").Append(Parameters(telephone.Type, telephone.Preference, v4)).Append(':').Append(Escape(telephone.Number)).Append("\r\n");
        }
        foreach (var address in vCard.Addresses ?? Enumerable.Empty<Address>())
        {
            builder.Append("ADR").Append(Parameters(address.Type, address.Preference, v4)).Append(':')
                .Append(Structured(address.PoBox, address.ExtendedAddress, address.Street, address.Locality, address.Region, address.PostalCode, address.Country))
                .Append("\r\n");
        }
        foreach (var impp in vCard.Impps ?? Enumerable.Empty<Impp>())
        {
            builder.Append("IMPP").Append(Parameters(impp.Type, impp.Preference, v4)).Append(':').Append(impp.Address).Append("\r\n");
        }
        foreach (var url in vCard.Urls ?? Enumerable.Empty<string>())
        {
            AppendText(builder, "URL", url);
        }
        foreach (var extension in vCard.CustomExtensions ?? Enumerable.Empty<CustomExtension>())
        {
            builder.Append(extension.Key);
            foreach (var parameter in extension.AdditionalKeyMembers ?? new string[0])
            {
                builder.Append(';').Append(parameter);
            }
            builder.Append(':').Append(Structured(extension.Values ?? new string[0])).Append("\r\n");
        }
        foreach (var line in vCard.RawCustomExtensions ?? Enumerable.Empty<string>())
        {
            builder.Append(line).Append("\r\n");
        }
        return builder.Append("END:VCARD\r\n").ToString();
    }

    private static void AppendText(StringBuilder builder, string name, string value)
    {
        if (!string.IsNullOrEmpty(value))
        {
            builder.Append(name).Append(':').Append(Escape(value)).Append("\r\n");
        }
    }

    /// <summary>3.0 marks the preferred entry with a "pref" type, 4.0 with PREF=n.</summary>
    private static string Parameters(string type, int preference, bool v4)
    {
        var types = new List<string>();
        if (!string.IsNullOrEmpty(type))
        {
            types.Add(type);
        }
        if (preference > 0 && !v4)
        {
            types.Add("pref");
        }
        var result = types.Count > 0 ? ";TYPE=" + string.Join(",", types) : string.Empty;
        return preference > 0 && v4 ? result + ";PREF=" + preference : result;
    }

    private static string Structured(params string[] components)
    {
        return string.Join(";", components.Select(Escape));
    }

    private static string Escape(string value)
    {
        return (value ?? string.Empty).Replace("\\", "\\\\").Replace(";", "\\;").Replace(",", "\\,").Replace("\r\n", "\\n").Replace("\n", "\\n");
    }
}
