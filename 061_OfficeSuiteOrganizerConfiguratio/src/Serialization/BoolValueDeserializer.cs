/*
 * Parses text such as "true" or "False" into a bool, returning false when the text is not a
 * boolean.
 */
namespace OfficeSuite.Organizer.Configuration.Serialization
{
    public class BoolValueDeserializer : IValueDeserializer<bool>
    {
        public bool TryDeserialize(string stringValue, out bool value)
        {
            return bool.TryParse(stringValue, out value);
        }
    }
}
