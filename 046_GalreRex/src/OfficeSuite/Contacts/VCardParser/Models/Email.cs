namespace OfficeSuite.Contacts.VCardParser.Models;

public class Email
{
    public string EmailAddress { get; set; }
    public int Preference { get; set; }
    public string Type { get; set; }
}
