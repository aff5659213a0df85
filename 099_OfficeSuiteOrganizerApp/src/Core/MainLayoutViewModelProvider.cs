/*
 * Looks up the shell view model instance resolved for a main layout type, throwing when that
 * layout was never registered.
 */
using OfficeSuite.Organizer.Common.Enums;
using OfficeSuite.Organizer.Wpf.ViewModels.Base;
using System;
using System.Collections.Generic;

namespace OfficeSuite.Organizer.App.Core
{
    internal class MainLayoutViewModelProvider : IMainLayoutViewModelProvider
    {
        private readonly Dictionary<MainLayoutType, ShellViewModelBase> layoutShellViewModels;

        public MainLayoutViewModelProvider(IDictionary<MainLayoutType, ShellViewModelBase> registrations)
        {
            // Copying the registrations means later changes to the passed dictionary do not affect
            // lookups.
            layoutShellViewModels = new Dictionary<MainLayoutType, ShellViewModelBase>(registrations);
        }

        public ShellViewModelBase GetShellViewModel(MainLayoutType mainLayoutType)
        {
            // A missing layout raises ArgumentException, but a layout registered with a null
            // instance returns null.
            if (!layoutShellViewModels.ContainsKey(mainLayoutType))
            {
                throw new ArgumentException($"No {nameof(ShellViewModelBase)} instance is registered for layout type {mainLayoutType}");
            }

            return layoutShellViewModels[mainLayoutType];
        }
    }
}
