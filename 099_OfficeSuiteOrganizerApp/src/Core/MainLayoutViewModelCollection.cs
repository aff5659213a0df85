/*
 * Records which shell view model type belongs to each main layout, then resolves one instance per
 * layout from a service provider and hands them to a MainLayoutViewModelProvider. Registrations
 * must come before BuildProvider, since the provider it returns only sees those made by then.
 */
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.ViewModels.Base;
using System;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.App.Core
{
    internal class MainLayoutViewModelCollection : IMainLayoutViewModelCollection
    {
        private readonly Dictionary<MainLayoutType, Type> layoutShellViewModels = new Dictionary<MainLayoutType, Type>();

        public IMainLayoutViewModelCollection RegisterLayoutViewModel<TShellViewModel>(MainLayoutType mainLayoutType)
            where TShellViewModel : ShellViewModelBase
        {
            // Registering the same layout again replaces the earlier type; returning this lets
            // registrations be chained.
            layoutShellViewModels[mainLayoutType] = typeof(TShellViewModel);

            return this;
        }

        private IDictionary<MainLayoutType, ShellViewModelBase> GetRegistrations(IServiceProvider provider)
        {
            Dictionary<MainLayoutType, ShellViewModelBase> activatedViewModels = new Dictionary<MainLayoutType, ShellViewModelBase>();

            foreach (KeyValuePair<MainLayoutType, Type> layoutViewModelPair in layoutShellViewModels)
            {
                // If the service provider returns null or an object that is not a shell view
                // model, null is stored for that layout instead of failing here.
                ShellViewModelBase viewModel = provider.GetService(layoutViewModelPair.Value) as ShellViewModelBase;
                activatedViewModels[layoutViewModelPair.Key] = viewModel;
            }

            return activatedViewModels;
        }

        public MainLayoutViewModelProvider BuildProvider(IServiceProvider provider)
        {
            return new MainLayoutViewModelProvider(GetRegistrations(provider));
        }

    }
}
