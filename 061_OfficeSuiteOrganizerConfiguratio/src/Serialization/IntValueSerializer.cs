/*
 * Writes an int as decimal text for IntValueDeserializer to read back.
 */
namespace OfficeSuite.Organizer.Configuration.Serialization;

public class IntValueSerializer : IValueSerializer<int>
{
    public string Serialize(int value)
    {
        return value.ToString();
    }
}
