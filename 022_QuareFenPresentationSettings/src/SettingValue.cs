/*
 * Holds one typed setting and keeps the value it started with, so it can report whether the
 * current value differs. When asked to update its source, it passes the current value to an
 * optional callback.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace QuareFen.Presentation.Settings
{
    public class SettingValue<T> : ISettingValue, INotifyPropertyChanged
    {
        private T value;
        private readonly T initialValue;
        private readonly Action<object, T>? updateSourceAction;

        public SettingValue(T initialValue, Action<object, T>? updateSourceAction)
        {
            this.value = this.initialValue = initialValue;
            this.updateSourceAction = updateSourceAction;
        }

        public T Value
        {
            get => value;
            set
            {
                if (!EqualityComparer<T>.Default.Equals(this.value, value))
                {
                    this.value = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Value)));
                }
            }
        }

        public void UpdateSource(object context)
        {
            this.updateSourceAction?.Invoke(context, this.Value);
        }

        /// <summary>
        /// Dirtiness compares against the starting value, not the previous one: starting at 5,
        /// setting 7 makes it dirty, and setting 5 again makes it clean.
        /// </summary>
        public bool IsDirty => !EqualityComparer<T>.Default.Equals(initialValue, value);
        public event PropertyChangedEventHandler? PropertyChanged;
    }
}
