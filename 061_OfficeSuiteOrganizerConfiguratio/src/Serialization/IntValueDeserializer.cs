/*
 * Parses text into an int, returning false for non-numeric or out-of-range input.
 */
namespace OfficeSuite.Organizer.Configuration.Serialization;

public class IntValueDeserializer : IValueDeserializer<int>
{
    public bool TryDeserialize(string stringValue, out int value)
    {
        return int.TryParse(stringValue, out value);
    }
}
