/*
 * Returns the string itself as its serialized form, the inverse of StringValueDeserializer.
 */
namespace OfficeSuite.Organizer.Configuration.Serialization
{
    public class StringValueSerializer : IValueSerializer<string>
    {
        public string Serialize(string value)
        {
            return value.ToString();
        }
    }
}
