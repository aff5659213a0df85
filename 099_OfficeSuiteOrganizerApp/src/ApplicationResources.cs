using QuareFen.Wpf.Imaging;
using QuareFen.Wpf.Themes;
using OfficeSuite.Framework.Wpf;
using GalreRex.Organizer.App.Themes;
using System;
using System.Collections.Generic;
using System.Windows;

namespace OfficeSuite.Organizer.App
{
	/// <summary>
	/// Builds the application-wide resource set on top of CommonThemeResources and exposes the
	/// theme reload entry points through IApplicationResources.
	/// </summary>
	internal class ApplicationResources : MiraLor.Themes.CommonThemeResources, IApplicationResources
	{
		/// <summary>
		/// Has a private setter and is never assigned in this class, so it stays null unless
		/// something else sets it.
		/// </summary>
		public static ResourceDictionary OrganizerColorsThemeResourceDictionary { get; private set; }

		public ApplicationResources(ImageLibrary imageLibrary) : base(imageLibrary)
		{

		}

		/// <summary>
		/// WPF resolves a StaticResource or DynamicResource key from the most recently merged
		/// dictionary backwards, so a dictionary added later overrides the same key from an earlier
		/// one. Reordering these calls can change which style or brush wins.
		/// </summary>
		protected override void LoadApplicationResources()
		{
			// The global control styles go in first so that every later dictionary can override
			// them.
			base.AddDictionary("pack://application:,,,/QuareFen.Wpf.Controls;component/Themes/QuareFen.Wpf.Controls.GlobalStyles.xaml");

			// Per-module Resources.xaml files load before the shared theme styles, so the theme
			// dictionaries below take precedence for any key they redefine.
			base.AddDictionary("pack://application:,,,/OfficeSuite.Organizer.App;component/Resources.xaml");
			base.AddDictionary("pack://application:,,,/OfficeSuite.Mail.Wpf;component/Resources.xaml");
			base.AddDictionary("pack://application:,,,/OfficeSuite.Calendar.Wpf;component/Resources.xaml");
			base.AddDictionary("pack://application:,,,/OfficeSuite.Contacts.Wpf;component/Resources.xaml");

			// Common resources
			AddSharedResourceDictionary("pack://application:,,,/commonDotNet;component/Themes/BaseResources.xaml");
			AddSharedResourceDictionary("pack://application:,,,/commonDotNet;component/Themes/FontDetails.xaml");

			// Styles
			AddSharedResourceDictionary("pack://application:,,,/commonDotNet;component/Themes/Generic.xaml");
			AddSharedResourceDictionary("pack://application:,,,/commonDotNet;component/Themes/Shadows.xaml");

			// Unlike the neighbouring calls, these mix base.AddDictionary and
			// SharedResourceDictionary. Only the AddSharedResourceDictionary calls are shown to
			// merge straight into Application.Current.Resources.
			AddSharedResourceDictionary("pack://application:,,,/QuareFen.Themes;component/Resources/QuareFen.Windows.Controls.xaml");
			base.AddDictionary("pack://application:,,,/QuareFen.Themes;component/Resources/FluentRibbon/MSFluentStyles.xaml");
			base.AddDictionary("pack://application:,,,/QuareFen.Themes;component/Resources/QuareFen.Dialogs.Styles.xaml");
			base.AddDictionary("pack://application:,,,/commonDotNet;component/Themes/Styles/OfficeSuite.Dialogs.Styles.xaml");

			AddSharedResourceDictionary("pack://application:,,,/commonDotNet;component/Themes/DefaultContextMenuStyle.xaml");
			AddSharedResourceDictionary("pack://application:,,,/commonDotNet;component/Resources/BaseContextMenus.xaml");
			AddSharedResourceDictionary("pack://application:,,,/commonDotNet;component/Themes/RibbonDropDownStyles.xaml");
			AddSharedResourceDictionary("pack://application:,,,/commonDotNet;component/Themes/DialogControlMetrics.xaml");

			// Styles
			AddSharedResourceDictionary("pack://application:,,,/commonDotNet;component/Themes/Generic.xaml");
			AddSharedResourceDictionary("pack://application:,,,/commonDotNet;component/Themes/BaseControlsStyles.xaml");
			AddSharedResourceDictionary("pack://application:,,,/commonDotNet;component/Themes/SideBarsStyles.xaml");
			AddSharedResourceDictionary("pack://application:,,,/commonDotNet;component/Themes/OfficeWindowStyle.xaml");
			AddSharedResourceDictionary("pack://application:,,,/commonDotNet;component/Themes/DialogControlMetrics.xaml");
			AddSharedResourceDictionary("pack://application:,,,/QuareFen.Themes;component/Resources/Dialogs/DialogComponentsMetrics.xaml");
			AddSharedResourceDictionary("pack://application:,,,/commonDotNet;component/Themes/WindowBaseStyle.xaml");
			AddSharedResourceDictionary("pack://application:,,,/commonDotNet;component/Themes/MenuStyles.xaml");
			AddSharedResourceDictionary("pack://application:,,,/commonDotNet;component/Resources/BaseContextMenus.xaml");
			AddSharedResourceDictionary("pack://application:,,,/commonDotNet;component/Themes/ShapeEditorViewStyles.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/loginwindowstyle.xaml");
			AddSharedResourceDictionary("pack://application:,,,/commonDotNet;component/Themes/CommonStyles.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite.Mail.Themes.Ocean;component/Themes/NamedStyles/DialogWindowStyles.xaml");
			AddSharedResourceDictionary("pack://application:,,,/commonDotNet;component/Themes/StatusLineStyles.xaml");
			AddSharedResourceDictionary("pack://application:,,,/commonDotNet;component/Themes/RecoverySideBar.xaml");
			AddSharedResourceDictionary("pack://application:,,,/commonDotNet;component/Themes/FileMenuStyles.xaml");
			AddSharedResourceDictionary("pack://application:,,,/commonDotNet;component/Themes/LineStyleListBoxStyle.xaml");
			AddSharedResourceDictionary("pack://application:,,,/QuareFen.Themes;component/Resources/Windows/StandardTitleBarStyle.xaml");
			AddSharedResourceDictionary("pack://application:,,,/commonDotNet;component/Themes/ColorPickers.xaml");
			AddSharedResourceDictionary("pack://application:,,,/QuareFen.Themes;component/Resources/StartupResources.xaml");
			AddSharedResourceDictionary("pack://application:,,,/commonDotNet;component/Themes/SplitMenuItemStyle.xaml");

			// The default organizer theme colours are merged here, after the common styles and
			// before the Ocean theme dictionaries. Keys redefined in the Ocean dictionaries below
			// therefore override these colours.
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite.Organizer.Themes.Default;component/ThemeColors.xaml");
			AddSharedResourceDictionary("pack://application:,,,/QuareFen.Themes;component/Resources/Windows/WindowCloseButtonStyles.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite.Mail.Themes.Ocean;component/Themes/NamedStyles/CommonControlsStyles.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite.Mail.Themes.Ocean;component/Themes/NamedStyles/ButtonStyles.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite.Mail.Themes.Ocean;component/Themes/NamedStyles/ContextMenuStyles.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite.Mail.Themes.Ocean;component/Themes/BaseControlStyles/Styles.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite.Mail.Themes.Ocean;component/Themes/NamedStyles/TextStyles.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite.Mail.Themes.Ocean;component/Themes/NamedStyles/ScrollViewerStyles.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite.Mail.Themes.Ocean;component/Themes/OfficeSuite.Mail.Themes.Ocean.xaml");
			// These paths are relative rather than pack URIs. UriKind.RelativeOrAbsolute in
			// AddSharedResourceDictionary accepts them, and WPF resolves them against the
			// application.
			AddSharedResourceDictionary("/OfficeSuite.Calendar.Wpf;component/Styles/CustomTimePickerStyles.xaml");
			AddSharedResourceDictionary("/OfficeSuite.Calendar.Wpf;component/Styles/MiniCalendarStyles.xaml");
			AddSharedResourceDictionary("/OfficeSuite.Calendar.Wpf;component/Styles/CustomDatePickerStyles.xaml");
			AddSharedResourceDictionary("/OfficeSuite.Calendar.Wpf;component/Styles/CalendarWindowsStyles.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite.Mail.Themes.Ocean;component/Styles/OfficeSuite.Themes.Ocean.xaml");

			// OfficeSuite.Controls.Wpf
			base.AddDictionary("pack://application:,,,/OfficeSuite.Controls.Wpf;component/Styles/OfficeSuite.Controls.Wpf.xaml");

			// Contacts Module
			base.AddDictionary("pack://application:,,,/OfficeSuite.Contacts.Wpf;component/Styles/OfficeSuite.Contacts.Wpf.xaml");

			// Organizer
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite.Organizer.Wpf;component/Styles/OfficeSuite.Organizer.Wpf.xaml");

			// Mail
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite.Mail.Wpf;component/Styles/OfficeSuite.Mail.Wpf.xaml");

			// OfficeSuite Theme
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite.Organizer.App;component/Styles/GlobalStyles.xaml");

			// Calendar
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite.Calendar.Wpf;component/Popups/Styles/EventPopupStyles.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite.Calendar.Wpf;component/Popups/Styles/AppointmentListPopupStyles.xaml");

			// Organizer resources
			base.AddDictionary("/OfficeSuite.Organizer.Wpf;component/Resources.xaml");

			// Organizer preferences datatemplates
			base.AddDictionary("pack://application:,,,/OfficeSuite.Organizer.App;component/Views/FileMenu/OfficeSuitePreferencesDataTemplate.xaml");
			base.AddDictionary("pack://application:,,,/OfficeSuite.Organizer.App;component/Views/FileMenu/MailPreferencesDataTemplate.xaml");
		}

		/// <summary>
		/// Each call creates a new SharedResourceDictionary with Source set, then appends it to the
		/// application's merged dictionaries. The position in this call sequence sets its lookup
		/// priority. This requires Application.Current to be non-null, so it can only run after the
		/// WPF Application has been created.
		/// </summary>
		protected void AddSharedResourceDictionary(string sourceUri)
		{
			SharedResourceDictionary sharedResourceDictionary = new SharedResourceDictionary
			{
				Source = new Uri(sourceUri, UriKind.RelativeOrAbsolute)
			};

			Application.Current.Resources.MergedDictionaries.Add(sharedResourceDictionary);
		}

		/// <summary>
		/// Only the organizer palette is supplied as module colours. The key/uint pairs come from
		/// OrganizerThemeColors for the requested theme.
		/// </summary>
		protected override KeyValuePair<string, uint>[] GetModuleThemeColors(ApplicationTheme applicationTheme)
		{
			return OrganizerThemeColors.GetThemeColors(applicationTheme);
		}

		/// <summary>
		/// Returns null rather than an empty array, so the base class must handle null here,
		/// meaning no document colours.
		/// </summary>
		protected override KeyValuePair<string, uint>[] GetDocumentsThemeColors(ApplicationTheme applicationTheme)
		{
			return null;
		}

		/// <summary>
		/// These explicit interface members let callers that hold only IApplicationResources
		/// trigger the base class reloads.
		/// </summary>
		void IApplicationResources.ReloadThemeResources(ApplicationTheme applicationTheme)
		{
			base.ReloadThemeResources(applicationTheme);
		}

		void IApplicationResources.ReloadDocumentThemeResources(ApplicationTheme applicationTheme)
		{
			base.ReloadDocumentThemeResources(applicationTheme);
		}

		void IApplicationResources.ReloadScopedThemeResources(FrameworkElement frameworkElement, ApplicationTheme applicationTheme, ThemedResourceDictionarySources themedScopedResourceDictionarySource)
		{
			base.ReloadScopedThemeResources(frameworkElement, applicationTheme, themedScopedResourceDictionarySource);
		}

		/// <summary>
		/// Returns a fresh ImageMonikersResourceDictionary on every call and ignores the theme
		/// argument.
		/// </summary>
		protected override ResourceDictionary GetImageMonikersResourceDictionary(ApplicationTheme applicationTheme)
		{
			return new ImageMonikersResourceDictionary();
		}

		/// <summary>
		/// No extra module theme dictionaries. Returns an empty sequence rather than null.
		/// </summary>
		protected override IEnumerable<ResourceDictionary> GetAdditionalModuleThemeResource(ApplicationTheme applicationTheme)
		{
			return Array.Empty<ResourceDictionary>();
		}
	}
}
