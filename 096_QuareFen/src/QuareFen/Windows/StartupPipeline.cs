/*
 * A Workflow that runs the startup steps, each created by its factory.
 */
using QuareFen.Core.Contracts.Interfaces;

namespace QuareFen.Windows;

public class StartupPipeline : Workflow, IStartupPipeline
{
	public StartupPipeline(string tag, IEnumerable<Func<IStartupStep>> steps, ILogger logger) : base(tag,
		steps, logger)
	{
	}
}
