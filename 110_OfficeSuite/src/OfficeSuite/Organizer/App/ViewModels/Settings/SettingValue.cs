/*
 * Wraps one setting definition as a bindable value. The value is loaded from the settings service
 * on the first get or set, changes are tracked, and Save writes the value back. Callers read or
 * assign Value, check HasChanges, call Save, then call ClearHasChanges, because Save does not
 * reset the flag.
 */
using OfficeSuite.Organizer.Common.Configuration;
using OfficeSuite.Organizer.Common.Interfaces;
using OfficeSuite.Organizer.Core.ServiceInterfaces;
using Prism.Mvvm;

namespace OfficeSuite.Organizer.App.ViewModels.Settings
{
    public class SettingValue<T> : BindableBase, ISettingsValue
    {
        private readonly SettingDefinition<T> settingDefinition;
        private readonly ISettingsService settingsService;

        private bool isInitialized;
        private T _value;

        public bool HasChanges { get; private set; }

        public SettingValue(
            SettingDefinition<T> settingDefinition,
            ISettingsService settingsService)
        {
            this.settingDefinition = settingDefinition;
            this.settingsService = settingsService;
        }

        public T Value
        {
            get
            {
                InitializeValueIfNecessary();
                return _value;
            }
            set
            {
                InitializeValueIfNecessary();
                // Initializing first makes SetProperty compare against the stored value rather
                // than default(T). SetProperty returns false for an equal value, and the OR keeps
                // HasChanges true once any real change happened, even if the value is later set
                // back to its original.
                HasChanges |= SetProperty(ref _value, value);
            }
        }

        private void InitializeValueIfNecessary()
        {
            if (!isInitialized)
            {
                _value = settingsService.GetValue(settingDefinition);
                isInitialized = true;
            }
        }

        /// <summary>
        /// Writes Value whether or not it changed. If the value was never read, it is loaded here
        /// and the same value is written back.
        /// </summary>
        public void Save()
        {
            settingsService.SetValue(settingDefinition, Value);
        }

        public void ClearHasChanges()
        {
            HasChanges = false;
        }
    }
}
