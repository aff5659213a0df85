using System;

namespace QuareFen.Configuration.LocalStorageSettings
{
    /// <summary>
    /// <para>
    /// Instructs the setting source generator to generate a set of convenience extension methods for a given settings category.
    /// </para>
    /// </summary>
    [AttributeUsage(AttributeTargets.Interface, Inherited = false, AllowMultiple = false)]
    public class GenerateSettingsRepositoryExtensionMethodsAttribute : Attribute
    {
        /// <param name="categoryName">
        /// The name of the settings section specified in the source file(s).
        /// </param>
        public GenerateSettingsRepositoryExtensionMethodsAttribute(string categoryName)
        {
            // The generator matches this name against the section names in the settings source.
            // Each interface may carry only one category.
            CategoryName = categoryName;
        }

        /// <summary>
        /// Per-category name.
        /// </summary>
        public string CategoryName { get; }
    }
}
