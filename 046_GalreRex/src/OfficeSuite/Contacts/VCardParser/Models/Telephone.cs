namespace OfficeSuite.Contacts.VCardParser.Models;

public class Telephone
{
    public string Number { get; set; }
    public int Preference { get; set; }
    public string Type { get; set; }
}
