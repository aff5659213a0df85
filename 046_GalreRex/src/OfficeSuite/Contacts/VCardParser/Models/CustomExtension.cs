namespace OfficeSuite.Contacts.VCardParser.Models;

/// <summary>
/// A property the card model has no field for (X-..., a grouped "item1.EMAIL" and the like): its name with any group,
/// its parameters, its values split at the unescaped ';' and its unfolded line as it came.
/// </summary>
public class CustomExtension
{
    public string Key { get; set; }
    public string[] AdditionalKeyMembers { get; set; } = new string[0];
    public string[] Values { get; set; } = new string[0];
    public string OriginalString { get; set; }
}
