/*
 * Exposes a settable user theme preference and an event announcing application theme changes.
 */
using System;
using QuareFen.Wpf.Themes;

namespace QuareFen.Wpf.Controls.Themes;

public interface IApplicationThemeStorage
{
    event EventHandler<EventArgs> ApplicationThemeChanged;

    UserPreferenceThemeMode UserPreferenceTheme { get; set; }
}
