using System;

namespace OfficeSuite.Calendar.Meetings.Teams.Settings
{
    /// <summary>
    /// Class used to hold the settings under a dictionary for a container (Registry/JSON)
    /// </summary>
    internal class SettingItem
    {
        /// <summary>
        /// The value may not be null, because ReturnType is taken from its runtime type.
        /// </summary>
        public SettingItem(Setting setting, object value)
        {
            this.Setting = setting;

            if (value == null)
            {
                throw new ArgumentNullException($"Value is null for {setting}");
            }

            this.Value = value;
        }

        public Setting Setting { get; set; }

        public Type ReturnType
        {
            get { return this.Value.GetType(); }
        }

        public object Value { get; set; }
    }
}
