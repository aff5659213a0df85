namespace OfficeSuite.Contacts.VCardParser.Models;

public class Impp
{
    /// <summary>The IM address as the card gives it: a URI such as xmpp:name@host, still escaped.</summary>
    public string Address { get; set; }
    public int Preference { get; set; }
    public string Type { get; set; }
}
