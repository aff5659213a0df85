/*
 * Base class for a settings page that finds its own public properties whose types implement
 * ISettingsValue, using reflection, and handles them as a group. HasChanges, ClearHasChanges and
 * Save each enumerate those property values again, so null values are skipped and replaced
 * instances are seen. Save writes only the values flagged as changed and leaves their flags set
 * until ClearHasChanges is called.
 */
using OfficeSuite.Organizer.Common.Interfaces;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace OfficeSuite.Organizer.App.ViewModels.Settings
{
    public class SettingsCategoryViewModel : BindableBase, ISaveable, IChangeable
    {
        private Lazy<PropertyInfo[]> settingsPropertiesLazy;

        public SettingsCategoryViewModel()
        {
            // GetType returns the runtime subclass, so properties declared by subclasses are
            // found. The list is built once on first use, and the false flag makes this Lazy not
            // thread-safe.
            settingsPropertiesLazy = new Lazy<PropertyInfo[]>(() =>
                GetType().GetProperties().Where(pi => typeof(ISettingsValue).IsAssignableFrom(pi.PropertyType)).ToArray(), false);
        }

        public bool HasChanges
        {
            get
            {
                var hasChanges = false;

                // Stops at the first changed value. With no settings properties, or only null
                // ones, the result is false.
                foreach (var settingsValue in SettingsValues)
                {
                    if (settingsValue.HasChanges)
                    {
                        hasChanges = true;
                        break;
                    }
                }

                return hasChanges;
            }
        }

        protected IEnumerable<ISettingsValue> SettingsValues
        {
            get
            {
                foreach (PropertyInfo propertyInfo in SettingsProperties)
                {
                    // The pattern test skips null property values and any value whose runtime type
                    // does not implement ISettingsValue.
                    if (propertyInfo.GetValue(this) is ISettingsValue settingsValue)
                    {
                        yield return settingsValue;
                    }
                }
            }
        }

        private PropertyInfo[] SettingsProperties =>
            settingsPropertiesLazy.Value;

        public void ClearHasChanges()
        {
            foreach (var settingsValue in SettingsValues)
            {
                settingsValue.ClearHasChanges();
            }
        }

        public void Save()
        {
            foreach (var settingsValue in SettingsValues)
            {
                if (settingsValue.HasChanges)
                {
                    settingsValue.Save();
                }
            }
        }
    }
}
