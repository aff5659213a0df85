/*
 * Settings that turn protocol logging and exception logging on or off.
 */
namespace OfficeSuite.Mail.AutoConfiguration;

public interface IAutoConfigurationSettings
{
	bool EnableAutoConfigurationProtocolLog { get; }

	bool LogAutoConfigurationExceptions { get; }
}
