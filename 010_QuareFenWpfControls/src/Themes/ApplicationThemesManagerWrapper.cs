/*
 * Adapts the static ApplicationThemeManager to the IThemesManager interface by forwarding each
 * property, event and method to it. It also supplies an IThemesSupport that reports both
 * multiple-theme flags as enabled.
 */
using System;
using QuareFen.Wpf.Themes;

namespace QuareFen.Wpf.Controls.Themes
{
	public class ApplicationThemesManagerWrapper : IThemesManager
	{
		public ApplicationTheme ApplicationTheme => ApplicationThemeManager.ApplicationTheme;
		public ApplicationTheme DocumentTheme => ApplicationThemeManager.DocumentTheme;

		/// <summary>
		/// Subscriptions go straight to the static event, so the wrapper stores no handlers and a
		/// handler added through one instance can be removed through another.
		/// </summary>
		public event EventHandler<ApplicationThemeAppliedEventArgs> ApplicationThemeApplied
		{
			add => ApplicationThemeManager.ApplicationThemeApplied += value;
			remove => ApplicationThemeManager.ApplicationThemeApplied -= value;
		}

		public event EventHandler<DocumentThemeAppliedEventArgs> DocumentThemeApplied
		{
			add => ApplicationThemeManager.DocumentThemeApplied += value;
			remove => ApplicationThemeManager.DocumentThemeApplied -= value;
		}

		public void ChangeDocumentTheme( ApplicationTheme newTheme ) => ApplicationThemeManager.ChangeDocumentTheme( newTheme );

		public void ChangeApplicationTheme( ApplicationTheme newTheme ) => ApplicationThemeManager.ChangeApplicationTheme( newTheme );

		public void ChangeUserPreferenceThemeMode( UserPreferenceThemeMode newTheme ) => ApplicationThemeManager.ChangeUserPreferenceThemeMode( newTheme );
	}

	public class MultipleThemesSupport : IThemesSupport
	{
		/// <summary>
		/// Fixed values; nothing here can switch these flags off.
		/// </summary>
		public bool MultipleThemesSupportEnabled => true;
		public bool MultipleDocumentThemesSupportEnabled => true;
	}
}
