using OfficeSuite.Framework;
using OfficeSuite.Cef;
using OfficeSuite.Organizer.Common.Interfaces;

namespace OfficeSuite.Mail.Cef;

/// <summary>
/// This class aggregates common functionalities for processing javascript log messages 
/// </summary>
public class JavascriptLoggerService
{
	readonly ILogger logger;

	public JavascriptLoggerService(ILogger logger)
	{
		this.logger = logger;
	}

	[JavascriptMappedMethod("Beware!!! Renaming this method will break javascript binding")]
	public void Log(string logMessage)
	{
		logger.LogInfo($"JS Log:{logMessage}");
	}
}
