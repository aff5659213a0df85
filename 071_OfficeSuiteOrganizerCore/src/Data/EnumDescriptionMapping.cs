/*
 * Pairs a struct value with a description string; both are fixed at construction because the
 * setters are private.
 */
namespace OfficeSuite.Organizer.Core.Data;

public class EnumDescriptionMapping<T> where T : struct
{
    public EnumDescriptionMapping(T enumValue, string description)
    {
        EnumValue = enumValue;
        Description = description;
    }

    public T EnumValue { get; private set; }

    public string Description { get; private set; }
}
