/*
 * Describes a spell-check language by its display name and code.
 */
namespace OfficeSuite.Organizer.Core.SpellCheck
{
    public interface ISpellCheckLanguage
    {
        string DisplayName { get; }
        string Code { get; }
    }
}
