/*
 * Holds a queued popup's priority and callout settings, and raises IsEnabledChanged with the new
 * value only when IsEnabled actually changes.
 */
using System;

namespace QuareFen.Wpf.Controls.Callouts
{
    public class PendingPopupSettings
    {
        public PendingPopupPriority Priority { get; set; }
        public CalloutPopupSettings PopupSettings { get; set; } = null!;

        public bool IsEnabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled != value)
                {
                    isEnabled = value;
                    IsEnabledChanged?.Invoke(this, value);
                }
            }
        }

        /// <summary>
        /// This is null when the callout view model is null. PopupSettings starts as null despite
        /// its type, so reading Id before it is set throws.
        /// </summary>
        public string? Id => PopupSettings.CalloutViewModel?.Id;

        public event EventHandler<bool>? IsEnabledChanged;

        private bool isEnabled;
    }
}
