/*
 * Writes a bool as "True" or "False", which BoolValueDeserializer parses back.
 */
namespace OfficeSuite.Organizer.Configuration.Serialization;

public class BoolValueSerializer : IValueSerializer<bool>
{
    public string Serialize(bool value)
    {
        return value.ToString();
    }
}
