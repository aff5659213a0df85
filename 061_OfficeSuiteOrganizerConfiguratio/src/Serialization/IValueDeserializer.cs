/*
 * Try-pattern contract: returns whether a string parsed into T.
 */
namespace OfficeSuite.Organizer.Configuration.Serialization
{
  public interface IValueDeserializer<T>
  {
    bool TryDeserialize(string stringValue, out T value);
  }
}
