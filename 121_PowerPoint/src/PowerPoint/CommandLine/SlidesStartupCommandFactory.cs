/*
 * Overrides the base startup factory's default-command hook to return a command that opens a new
 * file.
 */
using System.Collections.Generic;
using CommonServiceLocator;
using MiraLor;
using MiraLor.CommandLine.Commands;
using Prism.Events;

namespace PowerPoint.CommandLine
{
    public class SlidesStartupCommandFactory : StartupCommandFactory
    {
        public SlidesStartupCommandFactory(MSWindow window, IEventAggregator messenger)
            : base(window, messenger)
        {
        }

        protected override IStartupCommand CreateDefaultCommand(IDictionary<string, string> arguments)
        {
            // Resolved from the global service locator at call time rather than injected; the
            // arguments dictionary goes unused.
            var recovery = ServiceLocator.Current.GetInstance<IRecoveryFilesManager>();
            return new OpenNewFileCommand(this._window, recovery);
        }
    }
}
