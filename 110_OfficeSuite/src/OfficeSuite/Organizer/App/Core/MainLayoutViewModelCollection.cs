/*
 * Records which shell view-model type serves each layout type, then resolves those types through a
 * service provider into a fixed provider. Registration returns the same collection so calls can be
 * chained. Registering a layout type again replaces its earlier type.
 */
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Windows;

namespace OfficeSuite.Organizer.App.Core 
{
    class MainLayoutViewModelCollection : IMainLayoutViewModelCollection
    {
        readonly Dictionary<MainLayoutType, Type> layoutShellViewModels = new Dictionary<MainLayoutType, Type>();

        public IMainLayoutViewModelCollection RegisterLayoutViewModel<TShellViewModel>(MainLayoutType mainLayoutType)
            where TShellViewModel : ShellViewModelBase
        {
            layoutShellViewModels[mainLayoutType] = typeof(TShellViewModel);
            return this;
        }
        private IDictionary<MainLayoutType, ShellViewModelBase> GetRegistrations(IServiceProvider provider)
        {
            var result = new Dictionary<MainLayoutType, ShellViewModelBase>();
            foreach (var registration in layoutShellViewModels)
            {
                // If the service provider returns null, or an object that is not a
                // ShellViewModelBase, the layout still gets an entry, and that entry holds null.
                var service = provider.GetService(registration.Value) as ShellViewModelBase;
                result[registration.Key] = service;
            }

            return result;
        }

        public MainLayoutViewModelProvider BuildProvider(IServiceProvider provider)
        {
            return new MainLayoutViewModelProvider(this.GetRegistrations(provider));
        }
    }
}
