/*
 * Contract for turning a value of T into a string.
 */
namespace OfficeSuite.Organizer.Configuration.Serialization
{
  public interface IValueSerializer<T>
  {
    string Serialize(T value);
  }
}
