namespace OfficeSuite.Contacts.VCardParser.Models;

/// <summary>An ADR value: PO box; extended address; street; locality; region; postal code; country.</summary>
public class Address
{
    public string PoBox { get; set; }
    public string ExtendedAddress { get; set; }
    public string Street { get; set; }
    public string Locality { get; set; }
    public string Region { get; set; }
    public string PostalCode { get; set; }
    public string Country { get; set; }
    public int Preference { get; set; }
    public string Type { get; set; }
}
