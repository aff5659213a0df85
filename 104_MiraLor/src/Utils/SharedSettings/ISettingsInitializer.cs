/*
 * Creates a default value from a property name, offered as both an interface and a matching
 * delegate.
 */
namespace MiraLor.Utils.SharedSettings;

public delegate object CreateDefaultValueForPropertyDelegate(string name);

public interface ISettingsInitializer
{
    object CreateDefaultValueForProperty(string name);
}
