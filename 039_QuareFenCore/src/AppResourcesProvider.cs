using System;
using System.Collections.Generic;
using System.Globalization;
using System.Resources;
using QuareFen.Core.Contracts.Interfaces;
using OfficeSuite.DependencyInjection;

namespace QuareFen.Core
{
    /// <summary>
    /// The program's string tables as one: a key is looked up in the tables in their order, and a
    /// culture set here is set on every table.
    /// </summary>
    public class AppResourcesProvider : IAppResourcesProvider
    {
        private readonly IReadOnlyList<IResourceManager> resourceManagers;
        private CultureInfo cultureInfo;

        public AppResourcesProvider(IReadOnlyList<IResourceManager> resourceManagers)
        {
            this.resourceManagers = resourceManagers;
        }

        public CultureInfo CultureInfo
        {
            get => cultureInfo ?? CultureInfo.CurrentUICulture;
            set
            {
                cultureInfo = value;
                foreach (var resourceManager in resourceManagers)
                {
                    resourceManager.CultureInfo = value;
                }
            }
        }

        public string GetString(string key)
        {
            foreach (var resourceManager in resourceManagers)
            {
                var value = resourceManager.GetString(key);
                if (value != null)
                {
                    return value;
                }
            }

            return null;
        }

        public string GetStringSafe(string key)
        {
            try
            {
                return GetString(key);
            }
            catch (Exception ex) when (ex is MissingManifestResourceException || ex is ArgumentNullException)
            {
                return null;
            }
        }
    }

    public static class LocalizationServiceCollectionExtensions
    {
        /// <summary>
        /// Registers the program's string tables as its one IAppResourcesProvider.
        /// </summary>
        public static IServiceCollection AddLocalizations(this IServiceCollection services, IReadOnlyList<IResourceManager> localizations)
        {
            return services.AddSingleton<IAppResourcesProvider>(new AppResourcesProvider(localizations));
        }
    }
}
