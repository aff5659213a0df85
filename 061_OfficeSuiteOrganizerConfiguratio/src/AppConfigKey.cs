/*
 * Pairs a string settings key with its typed default value.
 */
namespace OfficeSuite.Organizer.Configuration;

public class AppConfigKey<T>
{
	public string Key { get; set; }
	public T DefaultValue { get; set; }

}
