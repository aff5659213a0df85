using System;
using System.Collections.Generic;
using OfficeSuite.Contacts.VCardParser.Models;
using OfficeSuite.Contacts.VCardParser.Types;

namespace OfficeSuite.Contacts.VCardParser;

/// <summary>One vCard: the properties the contacts store keeps, and the rest as custom extensions.</summary>
public class VCard
{
    public VCardVersion Version { get; set; } = VCardVersion.V3;
    public string UniqueIdentifier { get; set; }
    public Kind Kind { get; set; }
    public ClassificationType Classification { get; set; }
    public string FormattedName { get; set; }
    public string LastName { get; set; }
    public string FirstName { get; set; }
    public string MiddleName { get; set; }
    public string Prefix { get; set; }
    public string Suffix { get; set; }
    public string NickName { get; set; }
    public Gender Gender { get; set; }
    public string Organization { get; set; }
    public string OrganizationalUnit { get; set; }
    public string Title { get; set; }
    public DateTime? Birthday { get; set; }
    public string Note { get; set; }
    public string TimeZoneString { get; set; }
    public IEnumerable<string> Categories { get; set; }
    public string FbUrl { get; set; }
    public Photo Photo { get; set; }
    public IEnumerable<Email> Emails { get; set; }
    public IEnumerable<string> Urls { get; set; }
    public IEnumerable<Address> Addresses { get; set; }
    public IEnumerable<Telephone> Telephones { get; set; }
    public IEnumerable<Impp> Impps { get; set; }
    public IEnumerable<CustomExtension> CustomExtensions { get; set; }

    /// <summary>Whole property lines kept from an earlier card, written back as they are.</summary>
    public IEnumerable<string> RawCustomExtensions { get; set; }

    /// <summary>The card's text as it was parsed.</summary>
    public string OriginalString { get; set; }
}
