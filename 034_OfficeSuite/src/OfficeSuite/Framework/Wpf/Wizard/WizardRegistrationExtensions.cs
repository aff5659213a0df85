using System;
using OfficeSuite.DependencyInjection;
using OfficeSuite.Framework.Wpf.Wizard.Interfaces;
using OfficeSuite.Framework.Wpf.Wizard.Services;

namespace OfficeSuite.Framework.Wpf;

/// <summary>
/// Registers a wizard: each call of the registered Func&lt;TMainViewModel&gt; opens a child scope that holds one main
/// view model (the controller), its page factory map, strategy, page provider and router, and the wizard's own
/// registrations, and returns that scope's main view model.
/// </summary>
public static class WizardRegistrationExtensions
{
    public static IApplicationScope AddWizard<TPage, TWizardContext, TPageFactoryMap, TPageStrategy, TMainViewModel>(
        this IApplicationScope applicationScope, Action<IServiceScope<TMainViewModel>> wizardRegistrations)
        where TPage : Enum
        where TPageFactoryMap : class, IWizardPageFactoryMap<TPage, TWizardContext>
        where TPageStrategy : class, IWizardPageStrategy<TPage, TWizardContext>
        where TMainViewModel : class, IWizardController<TPage, TWizardContext>
    {
        applicationScope.Services.AddTransient<Func<TMainViewModel>>(_ => () =>
        {
            var wizardServices = applicationScope.CreateChildScope<TMainViewModel>(wizardScope =>
            {
                wizardScope.Services
                    .AddSingleton<TMainViewModel>()
                    .AddSingleton<IWizardController<TPage, TWizardContext>>(sp => sp.GetService<TMainViewModel>())
                    .AddSingleton<IWizardPageFactoryMap<TPage, TWizardContext>, TPageFactoryMap>()
                    .AddSingleton<IWizardPageStrategy<TPage, TWizardContext>, TPageStrategy>()
                    .AddSingleton<IWizardPageProvider<TPage, TWizardContext>, WizardPageProvider<TPage, TWizardContext>>()
                    .AddSingleton<IWizardPageRouter<TPage>, WizardPageRouter<TPage, TWizardContext>>();

                wizardRegistrations(wizardScope);
            });

            return wizardServices.GetService<TMainViewModel>();
        });

        return applicationScope;
    }
}
