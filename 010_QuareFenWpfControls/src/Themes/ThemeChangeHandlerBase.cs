/*
 * Reloads theme-specific resource dictionaries scoped to one element when the theme changes. The
 * abstract base keeps the ThemedResourceDictionarySources a subclass supplies. In OnThemeChanged
 * it passes these sources with the element to ApplicationThemeManager.ReloadScopedThemeResources,
 * waiting for the Initialized event if the element is not initialized yet. Every concrete handler
 * differs only in its two registered sources, one for ApplicationTheme.Current and one for
 * ApplicationTheme.Dark. The base keeps no per-element state, so one handler instance can be
 * called for many elements.
 */
using System;
using QuareFen.Wpf.Themes;
using System.Windows;

namespace QuareFen.Wpf.Controls.Themes
{
	/// <summary>
	/// Subclasses supply their sources only through the protected constructor; OnThemeChanged is
	/// not virtual, so the reload logic is the same for all of them.
	/// </summary>
	public abstract class ThemeChangeHandlerBase : IThemeChangeHandler
	{
		/// <summary>
		/// The sources object is stored as given; the constructor does not check it for null.
		/// </summary>
		protected ThemeChangeHandlerBase(ThemedResourceDictionarySources themedResourceDictionarySources)
		{
			this.themedResourceDictionarySources = themedResourceDictionarySources;
		}

		/// <summary>
		/// The same sources object is passed on every call, so repeated theme changes reload the
		/// same pair of dictionaries for the element.
		/// </summary>
		public void OnThemeChanged(FrameworkElement frameworkElement)
		{
			// For an element not yet initialized, the reload is deferred to its Initialized event
			// instead of running now.
			if (!frameworkElement.IsInitialized)
			{
				// Declared as null first so the lambda can refer to its own delegate to
				// unsubscribe, because a local cannot be used inside its own initializer.
				EventHandler eventHandler = null;

				eventHandler = (sender, e) =>
				{
					ApplicationThemeManager.ReloadScopedThemeResources(frameworkElement, themedResourceDictionarySources);
					// One-shot: unsubscribing releases the closure over the element and sources
					// after the first run. Each call made before initialization adds its own
					// handler, so three such calls yield three reloads when Initialized fires.
					frameworkElement.Initialized -= eventHandler;
				};

				frameworkElement.Initialized += eventHandler;
			}
			else
			{
				// An already initialized element is reloaded at once, synchronously within this
				// call.
				ApplicationThemeManager.ReloadScopedThemeResources(frameworkElement, themedResourceDictionarySources);
			}
		}

		/// <summary>
		/// Readonly and set once, so a handler's theme-to-dictionary mapping is fixed for its whole
		/// lifetime.
		/// </summary>
		private readonly ThemedResourceDictionarySources themedResourceDictionarySources;
	}

	#region handlers

	/// <summary>
	/// Handlers take no constructor arguments, so each can be created without knowing its resource
	/// paths.
	/// </summary>
	public class RibbonThemeChangeHandler : ThemeChangeHandlerBase
	{
		public RibbonThemeChangeHandler()
			: base(CreateSources())
		{
		}

		/// <summary>
		/// Static because it runs inside the base constructor call, before the instance exists,
		/// where instance members cannot be used. Each construction builds a fresh sources object.
		/// </summary>
		private static ThemedResourceDictionarySources CreateSources()
		{
			var result = new ThemedResourceDictionarySources();

			// The Current entry points to the Default folder's dictionary and the Dark entry to
			// its DarkTheme counterpart; no other theme gets an entry here.
			result.AddSource(ApplicationTheme.Current, "pack://application:,,,/QuareFen.Themes;component/Default/RibbonColors.xaml");
			result.AddSource(ApplicationTheme.Dark, "pack://application:,,,/QuareFen.Themes;component/DarkTheme/DarkThemeRibbonColors.xaml");
			
			return result;
		}
	}

	public class FileMenuThemeChangeHandler : ThemeChangeHandlerBase
	{
		public FileMenuThemeChangeHandler()
			: base(CreateSources())
		{
		}

		private static ThemedResourceDictionarySources CreateSources()
		{
			var result = new ThemedResourceDictionarySources();

			// File menu colours, one dictionary per registered theme, with the dark one taken from
			// the DarkTheme folder.
			result.AddSource(ApplicationTheme.Current, "pack://application:,,,/QuareFen.Themes;component/Default/FileMenuColors.xaml");
			result.AddSource(ApplicationTheme.Dark, "pack://application:,,,/QuareFen.Themes;component/DarkTheme/DarkThemeFileMenuColors.xaml");

			return result;
		}
	}

	public class FileMenuNavigationBarThemeChangeHandler : ThemeChangeHandlerBase
	{
		public FileMenuNavigationBarThemeChangeHandler()
			: base(CreateSources())
		{
		}

		private static ThemedResourceDictionarySources CreateSources()
		{
			var result = new ThemedResourceDictionarySources();

			// Kept separate from the file menu handler, so the navigation bar's dictionaries are
			// reloaded only on elements this handler is called for.
			result.AddSource(ApplicationTheme.Current, "pack://application:,,,/QuareFen.Themes;component/Default/FileMenuNavigationBarColors.xaml");
			result.AddSource(ApplicationTheme.Dark, "pack://application:,,,/QuareFen.Themes;component/DarkTheme/DarkThemeFileMenuNavigationBarColors.xaml");

			return result;
		}
	}

	public class StatusLineThemeChangeHandler : ThemeChangeHandlerBase
	{
		public StatusLineThemeChangeHandler()
			: base( CreateSources() )
		{
		}

		private static ThemedResourceDictionarySources CreateSources()
		{
			var result = new ThemedResourceDictionarySources();
			// Registers the StatusBar colour dictionaries for the two themes.
			result.AddSource( ApplicationTheme.Current, "pack://application:,,,/QuareFen.Themes;component/Default/StatusBarColors.xaml" );
			result.AddSource( ApplicationTheme.Dark, "pack://application:,,,/QuareFen.Themes;component/DarkTheme/DarkThemeStatusBarColors.xaml" );

			return result;
		}
	}

	public class SideBarThemeChangeHandler : ThemeChangeHandlerBase
	{
		public SideBarThemeChangeHandler()
			: base(CreateSources())
		{
		}

		private static ThemedResourceDictionarySources CreateSources()
		{
			var result = new ThemedResourceDictionarySources();

			// Only registers the two paths; choosing and merging them is left to
			// ReloadScopedThemeResources.
			result.AddSource(ApplicationTheme.Current, "pack://application:,,,/QuareFen.Themes;component/Default/SideBarColors.xaml");
			result.AddSource(ApplicationTheme.Dark, "pack://application:,,,/QuareFen.Themes;component/DarkTheme/DarkThemeSideBarColors.xaml");
			
			return result;
		}
	}

	public class DialogThemeChangeHandler : ThemeChangeHandlerBase
	{
		public DialogThemeChangeHandler()
			: base(CreateSources())
		{
		}

		private static ThemedResourceDictionarySources CreateSources()
		{
			var result = new ThemedResourceDictionarySources();

			// Dialog colours; tile dialogs have their own handler below with separate
			// dictionaries.
			result.AddSource(ApplicationTheme.Current, "pack://application:,,,/QuareFen.Themes;component/Default/DialogColors.xaml");
			result.AddSource(ApplicationTheme.Dark, "pack://application:,,,/QuareFen.Themes;component/DarkTheme/DarkThemeDialogColors.xaml");

			return result;
		}
	}

	public class TileDialogThemeChangeHandler : ThemeChangeHandlerBase
	{
		public TileDialogThemeChangeHandler()
			: base(CreateSources())
		{
		}

		private static ThemedResourceDictionarySources CreateSources()
		{
			var result = new ThemedResourceDictionarySources();

			// Tile dialog colours, independent of the general dialog dictionaries above.
			result.AddSource(ApplicationTheme.Current, "pack://application:,,,/QuareFen.Themes;component/Default/TileDialogColors.xaml");
			result.AddSource(ApplicationTheme.Dark, "pack://application:,,,/QuareFen.Themes;component/DarkTheme/DarkThemeTileDialogColors.xaml");

			return result;
		}
	}

	public class CrossPromoThemeChangeHandler : ThemeChangeHandlerBase
	{
		public CrossPromoThemeChangeHandler()
			: base(CreateSources())
		{
		}

		private static ThemedResourceDictionarySources CreateSources()
		{
			var result = new ThemedResourceDictionarySources();

			// Cross promo colours; the dark file carries the DarkTheme prefix, as every
			// QuareFen.Themes entry here does.
			result.AddSource(ApplicationTheme.Current, "pack://application:,,,/QuareFen.Themes;component/Default/CrossPromoColors.xaml");
			result.AddSource(ApplicationTheme.Dark, "pack://application:,,,/QuareFen.Themes;component/DarkTheme/DarkThemeCrossPromoColors.xaml");

			return result;
		}
	}

	public class FileVersionBanderolThemeChangeHandler : ThemeChangeHandlerBase
	{
		public FileVersionBanderolThemeChangeHandler()
			: base(CreateSources())
		{
		}

		private static ThemedResourceDictionarySources CreateSources()
		{
			var result = new ThemedResourceDictionarySources();

			// The first of several banderol handlers; each names its own dictionary pair, and none
			// reuses the BanderolColors pair of the base banderol handler.
			result.AddSource(ApplicationTheme.Current, "pack://application:,,,/QuareFen.Themes;component/Default/FileVersionBanderolColors.xaml");
			result.AddSource(ApplicationTheme.Dark, "pack://application:,,,/QuareFen.Themes;component/DarkTheme/DarkThemeFileVersionBanderolColors.xaml");

			return result;
		}
	}

	public class PossibleDataLossBanderolThemeChangeHandler : ThemeChangeHandlerBase
	{
		public PossibleDataLossBanderolThemeChangeHandler()
			: base(CreateSources())
		{
		}

		private static ThemedResourceDictionarySources CreateSources()
		{
			var result = new ThemedResourceDictionarySources();

			// Possible data loss banderol colours; the Current and Dark paths share the file name
			// apart from the DarkTheme prefix.
			result.AddSource(ApplicationTheme.Current, "pack://application:,,,/QuareFen.Themes;component/Default/PossibleDataLossBanderolColors.xaml");
			result.AddSource(ApplicationTheme.Dark, "pack://application:,,,/QuareFen.Themes;component/DarkTheme/DarkThemePossibleDataLossBanderolColors.xaml");

			return result;
		}
	}

	public class ProofingOptionsBanderolThemeChangeHandler : ThemeChangeHandlerBase
	{
		public ProofingOptionsBanderolThemeChangeHandler()
			: base(CreateSources())
		{
		}

		private static ThemedResourceDictionarySources CreateSources()
		{
			var result = new ThemedResourceDictionarySources();

			// Proofing options banderol colours, registered for Current and Dark.
			result.AddSource(ApplicationTheme.Current, "pack://application:,,,/QuareFen.Themes;component/Default/ProofingOptionsBanderolColors.xaml");
			result.AddSource(ApplicationTheme.Dark, "pack://application:,,,/QuareFen.Themes;component/DarkTheme/DarkThemeProofingOptionsBanderolColors.xaml");

			return result;
		}
	}

	public class ReadOnlyModeBanderolThemeChangeHandler : ThemeChangeHandlerBase
	{
		public ReadOnlyModeBanderolThemeChangeHandler()
			: base(CreateSources())
		{
		}

		private static ThemedResourceDictionarySources CreateSources()
		{
			var result = new ThemedResourceDictionarySources();

			// Read-only mode banderol colours, registered for Current and Dark like the others.
			result.AddSource(ApplicationTheme.Current, "pack://application:,,,/QuareFen.Themes;component/Default/ReadOnlyModeBanderolColors.xaml");
			result.AddSource(ApplicationTheme.Dark, "pack://application:,,,/QuareFen.Themes;component/DarkTheme/DarkThemeReadOnlyModeBanderolColors.xaml");

			return result;
		}
	}

	public class ExtendLicenseHighSeverityBanderolThemeChangeHandler : ThemeChangeHandlerBase
	{
		public ExtendLicenseHighSeverityBanderolThemeChangeHandler()
			: base(CreateSources())
		{
		}

		private static ThemedResourceDictionarySources CreateSources()
		{
			var result = new ThemedResourceDictionarySources();

			// The three extend-license handlers share this layout and differ only in the severity
			// part of the dictionary names: High, Low and Normal.
			result.AddSource(ApplicationTheme.Current, "pack://application:,,,/QuareFen.Themes;component/Default/ExtendLicenseBanderolHighSeverityColors.xaml");
			result.AddSource(ApplicationTheme.Dark, "pack://application:,,,/QuareFen.Themes;component/DarkTheme/DarkThemeExtendLicenseBanderolHighSeverityColors.xaml");

			return result;
		}
	}

	public class ExtendLicenseLowSeverityBanderolThemeChangeHandler : ThemeChangeHandlerBase
	{
		public ExtendLicenseLowSeverityBanderolThemeChangeHandler()
			: base(CreateSources())
		{
		}

		private static ThemedResourceDictionarySources CreateSources()
		{
			var result = new ThemedResourceDictionarySources();

			// Low severity pair of the extend-license set.
			result.AddSource(ApplicationTheme.Current, "pack://application:,,,/QuareFen.Themes;component/Default/ExtendLicenseBanderolLowSeverityColors.xaml");
			result.AddSource(ApplicationTheme.Dark, "pack://application:,,,/QuareFen.Themes;component/DarkTheme/DarkThemeExtendLicenseBanderolLowSeverityColors.xaml");

			return result;
		}
	}

	public class ExtendLicenseNormalSeverityBanderolThemeChangeHandler : ThemeChangeHandlerBase
	{
		public ExtendLicenseNormalSeverityBanderolThemeChangeHandler()
			: base(CreateSources())
		{
		}

		private static ThemedResourceDictionarySources CreateSources()
		{
			var result = new ThemedResourceDictionarySources();

			// Normal severity pair of the extend-license set.
			result.AddSource(ApplicationTheme.Current, "pack://application:,,,/QuareFen.Themes;component/Default/ExtendLicenseBanderolNormalSeverityColors.xaml");
			result.AddSource(ApplicationTheme.Dark, "pack://application:,,,/QuareFen.Themes;component/DarkTheme/DarkThemeExtendLicenseBanderolNormalSeverityColors.xaml");

			return result;
		}
	}

	public class OrangeBanderolThemeChangeHandler : ThemeChangeHandlerBase
	{
		public OrangeBanderolThemeChangeHandler()
			: base(CreateSources())
		{
		}

		private static ThemedResourceDictionarySources CreateSources()
		{
			var result = new ThemedResourceDictionarySources();

			// Orange banderol colours; the Green, Red and Blue handlers below follow the same
			// naming.
			result.AddSource(ApplicationTheme.Current, "pack://application:,,,/QuareFen.Themes;component/Default/OrangeBanderolColors.xaml");
			result.AddSource(ApplicationTheme.Dark, "pack://application:,,,/QuareFen.Themes;component/DarkTheme/DarkThemeOrangeBanderolColors.xaml");

			return result;
		}
	}

	public class BaseBanderolThemeChangeHandler : ThemeChangeHandlerBase
	{
		public BaseBanderolThemeChangeHandler()
			: base(CreateSources())
		{
		}

		private static ThemedResourceDictionarySources CreateSources()
		{
			var result = new ThemedResourceDictionarySources();

			// Plain banderol colours, with no colour or purpose prefix in the file names.
			result.AddSource(ApplicationTheme.Current, "pack://application:,,,/QuareFen.Themes;component/Default/BanderolColors.xaml");
			result.AddSource(ApplicationTheme.Dark, "pack://application:,,,/QuareFen.Themes;component/DarkTheme/DarkThemeBanderolColors.xaml");

			return result;
		}
	}

	public class GreenBanderolThemeChangeHandler : ThemeChangeHandlerBase
	{
		public GreenBanderolThemeChangeHandler()
			: base(CreateSources())
		{
		}

		private static ThemedResourceDictionarySources CreateSources()
		{
			var result = new ThemedResourceDictionarySources();

			// Green banderol pair, named like the orange one.
			result.AddSource(ApplicationTheme.Current, "pack://application:,,,/QuareFen.Themes;component/Default/GreenBanderolColors.xaml");
			result.AddSource(ApplicationTheme.Dark, "pack://application:,,,/QuareFen.Themes;component/DarkTheme/DarkThemeGreenBanderolColors.xaml");

			return result;
		}
	}

	public class RedBanderolThemeChangeHandler : ThemeChangeHandlerBase
	{
		public RedBanderolThemeChangeHandler()
			: base(CreateSources())
		{
		}

		private static ThemedResourceDictionarySources CreateSources()
		{
			var result = new ThemedResourceDictionarySources();

			// Red banderol pair, same layout as the other colour banderols.
			result.AddSource(ApplicationTheme.Current, "pack://application:,,,/QuareFen.Themes;component/Default/RedBanderolColors.xaml");
			result.AddSource(ApplicationTheme.Dark, "pack://application:,,,/QuareFen.Themes;component/DarkTheme/DarkThemeRedBanderolColors.xaml");

			return result;
		}
	}

	public class BlueBanderolThemeChangeHandler : ThemeChangeHandlerBase
	{
		public BlueBanderolThemeChangeHandler()
			: base(CreateSources())
		{
		}

		private static ThemedResourceDictionarySources CreateSources()
		{
			var result = new ThemedResourceDictionarySources();

			// Blue banderol pair; adding another colour means a new class with this same two-entry
			// body.
			result.AddSource(ApplicationTheme.Current, "pack://application:,,,/QuareFen.Themes;component/Default/BlueBanderolColors.xaml");
			result.AddSource(ApplicationTheme.Dark, "pack://application:,,,/QuareFen.Themes;component/DarkTheme/DarkThemeBlueBanderolColors.xaml");

			return result;
		}
	}

	public class FillFormsBanderolThemeChangeHandler : ThemeChangeHandlerBase
	{
		public FillFormsBanderolThemeChangeHandler()
			: base(CreateSources())
		{
		}

		private static ThemedResourceDictionarySources CreateSources()
		{
			var result = new ThemedResourceDictionarySources();

			// Fill forms banderol colours; as in every handler here, only Current and Dark are
			// registered.
			result.AddSource(ApplicationTheme.Current, "pack://application:,,,/QuareFen.Themes;component/Default/FillFormsBanderolColors.xaml");
			result.AddSource(ApplicationTheme.Dark, "pack://application:,,,/QuareFen.Themes;component/DarkTheme/DarkThemeFillFormsBanderolColors.xaml");

			return result;
		}
	}

	/// <summary>
	/// The only handler whose sources come from another assembly, not QuareFen.Themes.
	/// </summary>
	public class AppointmentScheduleAssistantThemeChangeHandler : ThemeChangeHandlerBase
	{
		public AppointmentScheduleAssistantThemeChangeHandler()
			:base(CreateSources())
		{
		}

		private static ThemedResourceDictionarySources CreateSources()
		{
			var result = new ThemedResourceDictionarySources();

			// Both themes register the same dictionary, so switching between Current and Dark
			// reloads identical resources for this element.
			result.AddSource( ApplicationTheme.Current, "pack://application:,,,/OfficeSuite.Organizer.Themes.Default;component/AppointmentScheduleAssistant.xaml" );
			result.AddSource( ApplicationTheme.Dark, "pack://application:,,,/OfficeSuite.Organizer.Themes.Default;component/AppointmentScheduleAssistant.xaml" );

			return result;
		}
	}

	public class FontButtonThemeChangeHandler : ThemeChangeHandlerBase
	{
		public FontButtonThemeChangeHandler()
			: base(CreateSources())
		{
		}

		private static ThemedResourceDictionarySources CreateSources()
		{
			var result = new ThemedResourceDictionarySources();

			// Font button colours; pack paths are looked up by exact resource name, so they must
			// match the compiled file names character for character.
			result.AddSource(ApplicationTheme.Current, "pack://application:,,,/QuareFen.Themes;component/Default/FontButttonColors.xaml");
			result.AddSource(ApplicationTheme.Dark, "pack://application:,,,/QuareFen.Themes;component/DarkTheme/DarkThemeFontButttonColors.xaml");

			return result;
		}
	}

	public class MenuAccountInfoThemeChangeHandler : ThemeChangeHandlerBase
	{
		public MenuAccountInfoThemeChangeHandler()
			: base(CreateSources())
		{
		}

		private static ThemedResourceDictionarySources CreateSources()
		{
			var result = new ThemedResourceDictionarySources();

			// Menu account info colours for Current and Dark, the last handler in the set.
			result.AddSource(ApplicationTheme.Current, "pack://application:,,,/QuareFen.Themes;component/Default/MenuAccountInfoColors.xaml");
			result.AddSource(ApplicationTheme.Dark, "pack://application:,,,/QuareFen.Themes;component/DarkTheme/DarkThemeMenuAccountInfoColors.xaml");

			return result;
		}
	}

	#endregion
}
