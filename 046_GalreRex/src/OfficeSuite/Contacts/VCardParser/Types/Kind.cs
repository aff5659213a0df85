namespace OfficeSuite.Contacts.VCardParser.Types;

/// <summary>
/// The vCard value that a contact keeps as a number in its Type column.
/// </summary>
public enum Kind
{
}
