/*
 * Loads the application's WPF resource dictionaries and supplies theme data to the
 * CommonThemeResources base class it extends. LoadApplicationResources merges XAML dictionaries in
 * a fixed order, using the base AddDictionary for some and its own AddSharedResourceDictionary,
 * which wraps each source in a SharedResourceDictionary, for the others. The overrides provide the
 * per-theme pieces the base asks for: organizer theme colors, an image-moniker dictionary, no
 * document colors and no extra module resources. IApplicationResources is implemented explicitly
 * by forwarding each reload call to the matching base method.
 */
using QuareFen.Wpf.Imaging;
using QuareFen.Wpf.Themes;
using OfficeSuite.Framework.Wpf;
using GalreRex.Organizer.App.Themes;
using System;
using System.Collections.Generic;
using System.Windows;

namespace OfficeSuite.Organizer.App
{
	internal class ApplicationResources : MiraLor.Themes.CommonThemeResources, IApplicationResources
	{
		public static ResourceDictionary OrganizerColorsThemeResourceDictionary { get; private set; }

		/// <summary>
		/// Does no work of its own beyond handing the image library to the base constructor.
		/// </summary>
		public ApplicationResources(ImageLibrary imageLibrary) : base(imageLibrary)
		{

		}

		/// <summary>
		/// Every dictionary added through AddSharedResourceDictionary goes to
		/// Application.Current.Resources.MergedDictionaries, and WPF resolves a key defined in
		/// several merged dictionaries from the one added last, so moving a line here can change
		/// which style wins.
		/// </summary>
		protected override void LoadApplicationResources()
		{
			base.AddDictionary("pack://application:,,,/QuareFen.Wpf.Controls;component/Themes/QuareFen.Wpf.Controls.GlobalStyles.xaml");

			// The module Resources.xaml files for the app, mail, calendar and contacts go through
			// the base AddDictionary rather than the shared wrapper.
			base.AddDictionary("pack://application:,,,/OfficeSuite.Organizer.App;component/Resources.xaml");
			base.AddDictionary("pack://application:,,,/OfficeSuite.Mail.Wpf;component/Resources.xaml");
			base.AddDictionary("pack://application:,,,/OfficeSuite.Calendar.Wpf;component/Resources.xaml");
			base.AddDictionary("pack://application:,,,/OfficeSuite.Contacts.Wpf;component/Resources.xaml");

			// Common resources
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/baseresources.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/fontdetails.xaml");

			// Styles
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/generic.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/shadows.xaml");

			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/quarefen.windows.controls.xaml");
			base.AddDictionary("pack://application:,,,/QuareFen.Themes;component/Resources/FluentRibbon/MSFluentStyles.xaml");
			base.AddDictionary("pack://application:,,,/QuareFen.Themes;component/Resources/QuareFen.Dialogs.Styles.xaml");
			base.AddDictionary("pack://application:,,,/commonDotNet;component/Themes/Styles/OfficeSuite.Dialogs.Styles.xaml");

			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/defaultcontextmenustyle.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/basecontextmenus.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/ribbondropdownstyles.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/dialogcontrolmetrics.xaml");

			// Styles
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/generic.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/basecontrolsstyles.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/sidebarsstyles.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/officewindowstyle.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/dialogcontrolmetrics.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/dialogcomponentsmetrics.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/windowbasestyle.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/menustyles.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/basecontextmenus.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/shapeeditorviewstyles.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/loginwindowstyle.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/commonstyles.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/themes/namedstyles/dialogwindowstyles.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/statuslinestyles.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/recoverysidebar.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/filemenustyles.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/linestylelistboxstyle.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/standardtitlebarstyle.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/colorpickers.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/startupresources.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/splitmenuitemstyle.xaml");

			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/themecolors.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/windowclosebuttonstyles.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/themes/namedstyles/commoncontrolsstyles.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/themes/namedstyles/buttonstyles.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/themes/namedstyles/contextmenustyles.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/themes/basecontrolstyles/styles.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/themes/namedstyles/textstyles.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/themes/namedstyles/scrollviewerstyles.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/themes/officesuite.mail.themes.ocean.xaml");
			AddSharedResourceDictionary("/OfficeSuite;component/styles/customtimepickerstyles.xaml");
			AddSharedResourceDictionary("/OfficeSuite;component/styles/minicalendarstyles.xaml");
			AddSharedResourceDictionary("/OfficeSuite;component/styles/customdatepickerstyles.xaml");
			AddSharedResourceDictionary("/OfficeSuite;component/styles/calendarwindowsstyles.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/styles/officesuite.themes.ocean.xaml");

			// OfficeSuite.Controls.Wpf
			base.AddDictionary("pack://application:,,,/OfficeSuite.Controls.Wpf;component/Styles/OfficeSuite.Controls.Wpf.xaml");

			// Contacts Module
			base.AddDictionary("pack://application:,,,/OfficeSuite.Contacts.Wpf;component/Styles/OfficeSuite.Contacts.Wpf.xaml");

			// Organizer
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/styles/officesuite.organizer.wpf.xaml");

			// Mail
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/styles/officesuite.mail.wpf.xaml");

			// OfficeSuite Theme
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/styles/globalstyles.xaml");

			// Calendar
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/popups/styles/eventpopupstyles.xaml");
			AddSharedResourceDictionary("pack://application:,,,/OfficeSuite;component/popups/styles/appointmentlistpopupstyles.xaml");

			// Organizer resources
			base.AddDictionary("/OfficeSuite.Organizer.Wpf;component/Resources.xaml");

			// Organizer preferences datatemplates
			base.AddDictionary("pack://application:,,,/OfficeSuite.Organizer.App;component/Views/FileMenu/OfficeSuitePreferencesDataTemplate.xaml");
			base.AddDictionary("pack://application:,,,/OfficeSuite.Organizer.App;component/Views/FileMenu/MailPreferencesDataTemplate.xaml");
		}

		/// <summary>
		/// Merges the source directly into the application resources, wrapped in a
		/// SharedResourceDictionary, instead of going through the base AddDictionary;
		/// UriKind.RelativeOrAbsolute accepts both pack URIs and relative paths, but a malformed
		/// string throws UriFormatException from the Uri constructor.
		/// </summary>
		protected void AddSharedResourceDictionary(string sourceUri)
		{
			SharedResourceDictionary sharedResourceDictionary = new SharedResourceDictionary
			{
				Source = new Uri(sourceUri, UriKind.RelativeOrAbsolute)
			};

			// Application.Current is null until a WPF Application object exists, so calling this
			// earlier throws NullReferenceException.
			Application.Current.Resources.MergedDictionaries.Add(sharedResourceDictionary);
		}

		/// <summary>
		/// Supplies the organizer's colors for the requested theme as name and uint pairs taken
		/// from OrganizerThemeColors.
		/// </summary>
		protected override KeyValuePair<string, uint>[] GetModuleThemeColors(ApplicationTheme applicationTheme)
		{
			return OrganizerThemeColors.GetThemeColors(applicationTheme);
		}

		/// <summary>
		/// No document theme colors are supplied for any theme; this returns null, unlike the empty
		/// array GetAdditionalModuleThemeResource returns.
		/// </summary>
		protected override KeyValuePair<string, uint>[] GetDocumentsThemeColors(ApplicationTheme applicationTheme)
		{
			return null;
		}

		/// <summary>
		/// These three reload methods are explicit interface implementations, callable only through
		/// an IApplicationResources reference, and each simply forwards to the base method of the
		/// same name, so the reload logic itself stays in the base class.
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
		/// Creates a new ImageMonikersResourceDictionary on each call and ignores the theme
		/// argument, so every theme gets the same kind of moniker dictionary.
		/// </summary>
		protected override ResourceDictionary GetImageMonikersResourceDictionary(ApplicationTheme applicationTheme)
		{
			return new ImageMonikersResourceDictionary();
		}

		/// <summary>
		/// Returns an empty array rather than null, so no extra module theme dictionaries are added
		/// for any theme.
		/// </summary>
		protected override IEnumerable<ResourceDictionary> GetAdditionalModuleThemeResource(ApplicationTheme applicationTheme)
		{
			return Array.Empty<ResourceDictionary>();
		}
	}
}
