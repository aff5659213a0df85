/*
 * Finds the public ISettingValue-typed properties of an object's runtime type once, then reads
 * them again on each enumeration and yields only the dirty ones.
 */
#nullable enable
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace QuareFen.Presentation.Settings
{
    public class DirtySettingsTracker
    {
        private readonly object trackable;
        private readonly PropertyInfo[] settingsProperties;

        public DirtySettingsTracker(object trackable)
        {
            this.trackable = trackable;
            this.settingsProperties = this.trackable.GetType().GetProperties()
                .Where(pi => typeof(ISettingValue).IsAssignableFrom(pi.PropertyType)).ToArray();
        }

        public IEnumerable<ISettingValue> DirtySettings
        {
            get
            {
                foreach (var propertyInfo in settingsProperties)
                {
                    // Property values are read here rather than in the constructor, so settings
                    // assigned later are seen, and a null value fails the pattern match and is
                    // skipped.
                    if (propertyInfo.GetValue(trackable) is ISettingValue settingValue && settingValue.IsDirty)
                    {
                        yield return settingValue;
                    }
                }
            }
        }
    }
}
