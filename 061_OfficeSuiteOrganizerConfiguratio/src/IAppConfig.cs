/*
 * Reads typed configuration values by typed key, with a separate lookup only for enum types.
 */
namespace OfficeSuite.Organizer.Configuration;

public interface IAppConfig
{
    T Get<T>(AppConfigKey<T> configKey);

    TEnum GetEnum<TEnum>(AppConfigKey<TEnum> configKey) where TEnum : struct, System.Enum;
}
