/*
 * Backs the launcher window: its command starts the chosen module through the module runner passed
 * to the constructor.
 */
using QuareFen.Modules;
using OfficeSuite.ApplicationLauncher.CommandLine;
using Prism.Commands;
using Prism.Mvvm;

namespace OfficeSuite.ApplicationLauncher.ViewModels
{
    public class ApplicationLauncherViewModel : BindableBase
    {
        private readonly IModuleRunner runner;

        public ApplicationLauncherViewModel(IModuleRunner runner)
        {
            this.runner = runner;

            LaunchApplicationCommand = new DelegateCommand<Modules?>(LaunchApplication);
        }

        public DelegateCommand<Modules?> LaunchApplicationCommand { get; }

        /// <summary>
        /// A null parameter does nothing; otherwise the module is run with a null second argument.
        /// </summary>
        private void LaunchApplication(Modules? module)
        {
            if (module != null)
            {
                runner.Run(module.Value, null);
            }
        }
    }
}
