/*
 * Looks up the shell view-model instance for a layout type. It reads from a copy of the
 * registrations taken at construction, so later changes to the passed dictionary have no effect.
 */
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.ViewModels.Base;
using System;
using System.Collections.Generic;
using System.Windows;

namespace OfficeSuite.Organizer.App.Core
{
    class MainLayoutViewModelProvider : IMainLayoutViewModelProvider
    {
        private readonly Dictionary<MainLayoutType, ShellViewModelBase> layoutShellViewModels;

        public MainLayoutViewModelProvider(IDictionary<MainLayoutType, ShellViewModelBase> registrations)
        {
            layoutShellViewModels = new Dictionary<MainLayoutType, ShellViewModelBase>(registrations);
        }

        public ShellViewModelBase GetShellViewModel(MainLayoutType mainLayoutType)
        {
            // An unregistered layout type throws ArgumentException. A registered one can still
            // return null if resolution failed.
            if (!layoutShellViewModels.ContainsKey(mainLayoutType))
            {
                throw new ArgumentException($"No {nameof(ShellViewModelBase)} instance is registered for layout type {mainLayoutType}");
            }

            return layoutShellViewModels[mainLayoutType];
        }
    }
}
