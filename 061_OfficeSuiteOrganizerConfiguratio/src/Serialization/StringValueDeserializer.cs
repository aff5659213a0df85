/*
 * Passes the text through unchanged as the value and always succeeds, so no string is rejected.
 */
namespace OfficeSuite.Organizer.Configuration.Serialization
{
    public class StringValueDeserializer : IValueDeserializer<string>
    {
        public bool TryDeserialize(string stringValue, out string value)
        {
            value = stringValue;
            return true;
        }
    }
}
