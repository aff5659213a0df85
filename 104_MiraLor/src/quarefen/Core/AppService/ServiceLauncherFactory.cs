using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Core.AppService;

/// <summary>
/// Creates the launcher of a helper service process from its executable's name, as the
/// collaboration manager asks for one when it starts the proxy.
/// </summary>
public delegate IServiceLauncher ServiceLauncherFactory(ILogger logger, string exeName, string serviceProtocolName);
