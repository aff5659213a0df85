/*
 * A read-only IsValid flag for objects that can be validated.
 */
namespace OfficeSuite.Organizer.Common.Interfaces
{
    public interface IValidateable
    {
        bool IsValid { get; }
    }
}
