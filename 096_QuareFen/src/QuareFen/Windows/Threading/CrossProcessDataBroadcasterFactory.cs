/*
 * Builds CrossProcessDataBroadcaster instances that all share the logger and process registry
 * given to the factory, either unnamed or with a caller-supplied name.
 */
using QuareFen.Core.Contracts.Interfaces;
using QuareFen.Diagnostics;

namespace QuareFen.Windows.Threading
{
	public class CrossProcessDataBroadcasterFactory : ICrossProcessDataBroadcasterFactory
	{
		private readonly ILogger logger;
		private readonly IProcessRegistry processRegistry;

		public CrossProcessDataBroadcasterFactory(ILogger logger, IProcessRegistry processRegistry)
		{
			this.logger = logger;
			this.processRegistry = processRegistry;
		}

		public ICrossProcessDataBroadcaster CreateCrossProcessDataBroadcaster()
		{
			return new CrossProcessDataBroadcaster(logger, processRegistry);
		}

		/// <summary>
		/// The name is passed unchanged as the broadcaster's first constructor argument.
		/// </summary>
		public ICrossProcessDataBroadcaster CreateCrossProcessDataBroadcaster(string name)
		{
			return new CrossProcessDataBroadcaster(name, logger, processRegistry);
		}
	}
}
