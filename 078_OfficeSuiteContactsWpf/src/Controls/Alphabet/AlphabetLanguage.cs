namespace OfficeSuite.Contacts.Wpf.Controls.Alphabet;

/// <summary>
/// The alphabet whose letters the contacts list's jump bar shows; null is the default one.
/// </summary>
public enum AlphabetLanguage
{
}
