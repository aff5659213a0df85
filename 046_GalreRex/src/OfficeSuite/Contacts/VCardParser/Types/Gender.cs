namespace OfficeSuite.Contacts.VCardParser.Types;

/// <summary>
/// The vCard value that a contact stores as a number in its Gender column.
/// </summary>
public enum Gender
{
}
