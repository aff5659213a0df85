/*
 * Typed wrappers that turn property and event access on a group of settings interfaces into calls
 * on a shared InterfaceInterceptor. Each class derives from InterfaceProxyBase and receives the
 * interceptor in its constructor. Every getter goes through InvokePropertyGetter and every setter
 * through InvokePropertySetter, passing the property's name and the interface that declares it;
 * the getter then casts the returned object to the declared type. No class keeps property values
 * of its own: the only field is a static list of PropertyInfo entries, built once by
 * GetPropertyInfo, naming each property and its type. Several properties return other interfaces
 * of this set (IPeriod, IOldAuthorSettings, a collection of IWindowPlacement, IRect, ISize), so
 * the settings form a tree whose nodes are read through the same mechanism.
 */
namespace MiraLor.Settings
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;

	using QuareFen.Configuration;
	using QuareFen.Configuration.Core.Box;
	using QuareFen.Configuration.Core;

    /// <summary>
    /// Proxy over IInAppTrialAvailabilitySettings with one string and one bool; every other class
    /// in this namespace repeats the same shape, so the notes on this class apply to them too.
    /// </summary>
    internal class IInAppTrialAvailabilitySettingsImpl : InterfaceProxyBase, IInAppTrialAvailabilitySettings
	{
		/// <summary>
		/// Shared by all instances of the class and filled only on the first GetPropertyInfo call;
		/// until then it is null.
		/// </summary>
		private static List<PropertyInfo> propertyInfos;
		/// <summary>
		/// The interceptor is handed straight to InterfaceProxyBase; this class adds no setup and
		/// keeps no per-instance field of its own.
		/// </summary>
		public IInAppTrialAvailabilitySettingsImpl(InterfaceInterceptor interfaceInterceptor)
			: base(interfaceInterceptor)
		{
		}
		public string InApp
		{
			get
			{
				// The getter yields object, so this cast is the runtime check: a null result comes
				// back as a null string, while a boxed value of any other type throws
				// InvalidCastException.
				return (string)InvokePropertyGetter(nameof(InApp), typeof(IInAppTrialAvailabilitySettings));
			}
			set
			{
				// nameof keeps the key string in step with the property if it is renamed, so
				// getter, setter and the GetPropertyInfo entry always use the same name.
				InvokePropertySetter(nameof(InApp), value, typeof(IInAppTrialAvailabilitySettings));
			}
		}
		public bool IsTrialAvailable
		{
			get
			{
				// Unboxing to bool throws NullReferenceException if the interceptor yields null,
				// and InvalidCastException if it yields a boxed value of another type, even an
				// integer.
				return (bool)InvokePropertyGetter(nameof(IsTrialAvailable), typeof(IInAppTrialAvailabilitySettings));
			}
			set
			{
				InvokePropertySetter(nameof(IsTrialAvailable), value, typeof(IInAppTrialAvailabilitySettings));
			}
		}
		/// <summary>
		/// Returns one entry per property in declaration order, here InApp then IsTrialAvailable;
		/// every call after the first returns the same list object.
		/// </summary>
		public static IEnumerable<PropertyInfo> GetPropertyInfo()
		{
			// The null check makes construction lazy; once built, the list is never rebuilt or
			// cleared in this class.
			if (propertyInfos == null)
			{
				propertyInfos = new List<PropertyInfo>();
                // The type given here matches the property's declared type, which is also the type
                // its getter casts to; the two trailing arguments are null for every entry in this
                // namespace.
                propertyInfos.Add(new PropertyInfo(nameof(InApp), typeof(string), null, null));
                propertyInfos.Add(new PropertyInfo(nameof(IsTrialAvailable), typeof(bool), null, null));
			}
			return propertyInfos;
		}
	}

    /// <summary>
    /// Proxy for IOldWinBackSettings: two ints, a long, a flag and a nested IPeriod, all read and
    /// written through the interceptor.
    /// </summary>
    internal class IOldWinBackSettingsImpl : InterfaceProxyBase, IOldWinBackSettings
	{
		private static List<PropertyInfo> propertyInfos;
		public IOldWinBackSettingsImpl(InterfaceInterceptor interfaceInterceptor)
			: base(interfaceInterceptor)
		{
		}
		public int DisplayDay
		{
			get
			{
				return (int)InvokePropertyGetter(nameof(DisplayDay), typeof(IOldWinBackSettings));
			}
			set
			{
				InvokePropertySetter(nameof(DisplayDay), value, typeof(IOldWinBackSettings));
			}
		}
		public int DisplayCountPerDay
		{
			get
			{
				return (int)InvokePropertyGetter(nameof(DisplayCountPerDay), typeof(IOldWinBackSettings));
			}
			set
			{
				InvokePropertySetter(nameof(DisplayCountPerDay), value, typeof(IOldWinBackSettings));
			}
		}
		/// <summary>
		/// Declared as long, so the unbox must find a boxed long exactly; a boxed int would fail
		/// the cast even though its value fits.
		/// </summary>
		public long ExpirationTime
		{
			get
			{
				return (long)InvokePropertyGetter(nameof(ExpirationTime), typeof(IOldWinBackSettings));
			}
			set
			{
				InvokePropertySetter(nameof(ExpirationTime), value, typeof(IOldWinBackSettings));
			}
		}
		public bool ShouldApplyRules
		{
			get
			{
				return (bool)InvokePropertyGetter(nameof(ShouldApplyRules), typeof(IOldWinBackSettings));
			}
			set
			{
				InvokePropertySetter(nameof(ShouldApplyRules), value, typeof(IOldWinBackSettings));
			}
		}
		/// <summary>
		/// Returns a node rather than a plain value; when the interceptor hands back an
		/// IPeriodImpl, its Min, Max and DisplayCount go through that proxy's own calls, keyed by
		/// typeof(IPeriod) instead of IOldWinBackSettings.
		/// </summary>
		public IPeriod Period
		{
			get
			{
				return (IPeriod)InvokePropertyGetter(nameof(Period), typeof(IOldWinBackSettings));
			}
			set
			{
				InvokePropertySetter(nameof(Period), value, typeof(IOldWinBackSettings));
			}
		}
		/// <summary>
		/// Five entries in declaration order; Period is listed with the interface type IPeriod, the
		/// same type its getter casts to.
		/// </summary>
		public static IEnumerable<PropertyInfo> GetPropertyInfo()
		{
			if (propertyInfos == null)
			{
				propertyInfos = new List<PropertyInfo>();
                propertyInfos.Add(new PropertyInfo(nameof(DisplayDay), typeof(int), null, null));
                propertyInfos.Add(new PropertyInfo(nameof(DisplayCountPerDay), typeof(int), null, null));
                propertyInfos.Add(new PropertyInfo(nameof(ExpirationTime), typeof(long), null, null));
                propertyInfos.Add(new PropertyInfo(nameof(ShouldApplyRules), typeof(bool), null, null));
                propertyInfos.Add(new PropertyInfo(nameof(Period), typeof(IPeriod), null, null));
			}
			return propertyInfos;
		}
	}

    /// <summary>
    /// Proxy for IPeriod, reachable as the Period property of IOldWinBackSettings; its three ints
    /// are keyed by typeof(IPeriod).
    /// </summary>
    internal class IPeriodImpl : InterfaceProxyBase, IPeriod
	{
		private static List<PropertyInfo> propertyInfos;
		public IPeriodImpl(InterfaceInterceptor interfaceInterceptor)
			: base(interfaceInterceptor)
		{
		}
		public int Min
		{
			get
			{
				return (int)InvokePropertyGetter(nameof(Min), typeof(IPeriod));
			}
			set
			{
				InvokePropertySetter(nameof(Min), value, typeof(IPeriod));
			}
		}
		public int Max
		{
			get
			{
				return (int)InvokePropertyGetter(nameof(Max), typeof(IPeriod));
			}
			set
			{
				InvokePropertySetter(nameof(Max), value, typeof(IPeriod));
			}
		}
		public int DisplayCount
		{
			get
			{
				// DisplayCount is also a member of IOldStartupLoginSettings and
				// IOldPlatformWarningSettings; the interface type passed beside the name is what
				// sets this one apart in the call.
				return (int)InvokePropertyGetter(nameof(DisplayCount), typeof(IPeriod));
			}
			set
			{
				InvokePropertySetter(nameof(DisplayCount), value, typeof(IPeriod));
			}
		}
		public static IEnumerable<PropertyInfo> GetPropertyInfo()
		{
			if (propertyInfos == null)
			{
				propertyInfos = new List<PropertyInfo>();
                propertyInfos.Add(new PropertyInfo(nameof(Min), typeof(int), null, null));
                propertyInfos.Add(new PropertyInfo(nameof(Max), typeof(int), null, null));
                propertyInfos.Add(new PropertyInfo(nameof(DisplayCount), typeof(int), null, null));
			}
			return propertyInfos;
		}
	}

    /// <summary>
    /// Proxy with a single Author property whose value is itself an IOldAuthorSettings node.
    /// </summary>
    internal class IDisplaySettingsImpl : InterfaceProxyBase, IDisplaySettings
	{
		private static List<PropertyInfo> propertyInfos;
		public IDisplaySettingsImpl(InterfaceInterceptor interfaceInterceptor)
			: base(interfaceInterceptor)
		{
		}
		public IOldAuthorSettings Author
		{
			get
			{
				return (IOldAuthorSettings)InvokePropertyGetter(nameof(Author), typeof(IDisplaySettings));
			}
			set
			{
				InvokePropertySetter(nameof(Author), value, typeof(IDisplaySettings));
			}
		}
		public static IEnumerable<PropertyInfo> GetPropertyInfo()
		{
			if (propertyInfos == null)
			{
				propertyInfos = new List<PropertyInfo>();
                propertyInfos.Add(new PropertyInfo(nameof(Author), typeof(IOldAuthorSettings), null, null));
			}
			return propertyInfos;
		}
	}

    /// <summary>
    /// Besides IOldAuthorSettings this proxy implements INotifyPropertyChanged; with
    /// IOldRateUsSettingsImpl it is one of the two classes here that expose a change event.
    /// </summary>
    internal class IOldAuthorSettingsImpl : InterfaceProxyBase, INotifyPropertyChanged, IOldAuthorSettings
	{
		private static List<PropertyInfo> propertyInfos;
		public IOldAuthorSettingsImpl(InterfaceInterceptor interfaceInterceptor)
			: base(interfaceInterceptor)
		{
		}
		/// <summary>
		/// The event has no backing delegate field: add and remove are forwarded, so handlers are
		/// held wherever the interceptor keeps them, and nothing in this class raises the event.
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				// The interface passed is INotifyPropertyChanged, not IOldAuthorSettings, because
				// that is the interface declaring the event.
				InvokeEventAdd(nameof(PropertyChanged), value, typeof(INotifyPropertyChanged));
			}
			remove
			{
				InvokeEventRemove(nameof(PropertyChanged), value, typeof(INotifyPropertyChanged));
			}
		}
		public AuthorType? DefaultAuthor
		{
			get
			{
				// Casting to a nullable enum lets a null result pass through as no value, and a
				// boxed AuthorType also unboxes into AuthorType?.
				return (AuthorType?)InvokePropertyGetter(nameof(DefaultAuthor), typeof(IOldAuthorSettings));
			}
			set
			{
				InvokePropertySetter(nameof(DefaultAuthor), value, typeof(IOldAuthorSettings));
			}
		}
		public string CustomAuthorName
		{
			get
			{
				return (string)InvokePropertyGetter(nameof(CustomAuthorName), typeof(IOldAuthorSettings));
			}
			set
			{
				InvokePropertySetter(nameof(CustomAuthorName), value, typeof(IOldAuthorSettings));
			}
		}
		/// <summary>
		/// The event is not listed; only the two properties appear, with DefaultAuthor typed as the
		/// nullable AuthorType?.
		/// </summary>
		public static IEnumerable<PropertyInfo> GetPropertyInfo()
		{
			if (propertyInfos == null)
			{
				propertyInfos = new List<PropertyInfo>();
                propertyInfos.Add(new PropertyInfo(nameof(DefaultAuthor), typeof(AuthorType?), null, null));
                propertyInfos.Add(new PropertyInfo(nameof(CustomAuthorName), typeof(string), null, null));
			}
			return propertyInfos;
		}
	}

    /// <summary>
    /// Proxy for IOldStartupLoginSettings: a display counter and a DateTime.
    /// </summary>
    internal class IOldStartupLoginSettingsImpl : InterfaceProxyBase, IOldStartupLoginSettings
	{
		private static List<PropertyInfo> propertyInfos;
		public IOldStartupLoginSettingsImpl(InterfaceInterceptor interfaceInterceptor)
			: base(interfaceInterceptor)
		{
		}
		public int DisplayCount
		{
			get
			{
				return (int)InvokePropertyGetter(nameof(DisplayCount), typeof(IOldStartupLoginSettings));
			}
			set
			{
				InvokePropertySetter(nameof(DisplayCount), value, typeof(IOldStartupLoginSettings));
			}
		}
		public DateTime LastDisplayed
		{
			get
			{
				// DateTime is a struct, so, as with the int and bool getters, a null result cannot
				// be unboxed and throws.
				return (DateTime)InvokePropertyGetter(nameof(LastDisplayed), typeof(IOldStartupLoginSettings));
			}
			set
			{
				InvokePropertySetter(nameof(LastDisplayed), value, typeof(IOldStartupLoginSettings));
			}
		}
		public static IEnumerable<PropertyInfo> GetPropertyInfo()
		{
			if (propertyInfos == null)
			{
				propertyInfos = new List<PropertyInfo>();
                propertyInfos.Add(new PropertyInfo(nameof(DisplayCount), typeof(int), null, null));
                propertyInfos.Add(new PropertyInfo(nameof(LastDisplayed), typeof(DateTime), null, null));
			}
			return propertyInfos;
		}
	}

    /// <summary>
    /// Proxy for IOldCrossPromoSettings: a bool and a DateTime, forwarded the same way as above.
    /// </summary>
    internal class IOldCrossPromoSettingsImpl : InterfaceProxyBase, IOldCrossPromoSettings
	{
		private static List<PropertyInfo> propertyInfos;
		public IOldCrossPromoSettingsImpl(InterfaceInterceptor interfaceInterceptor)
			: base(interfaceInterceptor)
		{
		}
		public bool GotItClicked
		{
			get
			{
				return (bool)InvokePropertyGetter(nameof(GotItClicked), typeof(IOldCrossPromoSettings));
			}
			set
			{
				InvokePropertySetter(nameof(GotItClicked), value, typeof(IOldCrossPromoSettings));
			}
		}
		public DateTime LastTimeAutoDisplayed
		{
			get
			{
				return (DateTime)InvokePropertyGetter(nameof(LastTimeAutoDisplayed), typeof(IOldCrossPromoSettings));
			}
			set
			{
				InvokePropertySetter(nameof(LastTimeAutoDisplayed), value, typeof(IOldCrossPromoSettings));
			}
		}
		public static IEnumerable<PropertyInfo> GetPropertyInfo()
		{
			if (propertyInfos == null)
			{
				propertyInfos = new List<PropertyInfo>();
                propertyInfos.Add(new PropertyInfo(nameof(GotItClicked), typeof(bool), null, null));
                propertyInfos.Add(new PropertyInfo(nameof(LastTimeAutoDisplayed), typeof(DateTime), null, null));
			}
			return propertyInfos;
		}
	}

    /// <summary>
    /// Proxy with one DateTime property; its list holds a single entry.
    /// </summary>
    internal class IOldTagManagerSettingsImpl : InterfaceProxyBase, IOldTagManagerSettings
	{
		private static List<PropertyInfo> propertyInfos;
		public IOldTagManagerSettingsImpl(InterfaceInterceptor interfaceInterceptor)
			: base(interfaceInterceptor)
		{
		}
		public DateTime TagManagerLastCheckTime
		{
			get
			{
				return (DateTime)InvokePropertyGetter(nameof(TagManagerLastCheckTime), typeof(IOldTagManagerSettings));
			}
			set
			{
				InvokePropertySetter(nameof(TagManagerLastCheckTime), value, typeof(IOldTagManagerSettings));
			}
		}
		public static IEnumerable<PropertyInfo> GetPropertyInfo()
		{
			if (propertyInfos == null)
			{
				propertyInfos = new List<PropertyInfo>();
                propertyInfos.Add(new PropertyInfo(nameof(TagManagerLastCheckTime), typeof(DateTime), null, null));
			}
			return propertyInfos;
		}
	}

    /// <summary>
    /// Proxy with one string property; a null from the interceptor passes through the cast
    /// unchanged.
    /// </summary>
    internal class IOldTranslationSettingsImpl : InterfaceProxyBase, IOldTranslationSettings
	{
		private static List<PropertyInfo> propertyInfos;
		public IOldTranslationSettingsImpl(InterfaceInterceptor interfaceInterceptor)
			: base(interfaceInterceptor)
		{
		}
		public string DefaultDestinationLanguageId
		{
			get
			{
				return (string)InvokePropertyGetter(nameof(DefaultDestinationLanguageId), typeof(IOldTranslationSettings));
			}
			set
			{
				InvokePropertySetter(nameof(DefaultDestinationLanguageId), value, typeof(IOldTranslationSettings));
			}
		}
		public static IEnumerable<PropertyInfo> GetPropertyInfo()
		{
			if (propertyInfos == null)
			{
				propertyInfos = new List<PropertyInfo>();
                propertyInfos.Add(new PropertyInfo(nameof(DefaultDestinationLanguageId), typeof(string), null, null));
			}
			return propertyInfos;
		}
	}

    /// <summary>
    /// Proxy for IOldPlatformWarningSettings with a bool, an int and a DateTime.
    /// </summary>
    internal class IOldPlatformWarningSettingsImpl : InterfaceProxyBase, IOldPlatformWarningSettings
	{
		private static List<PropertyInfo> propertyInfos;
		public IOldPlatformWarningSettingsImpl(InterfaceInterceptor interfaceInterceptor)
			: base(interfaceInterceptor)
		{
		}
		public bool SkipWarning
		{
			get
			{
				return (bool)InvokePropertyGetter(nameof(SkipWarning), typeof(IOldPlatformWarningSettings));
			}
			set
			{
				InvokePropertySetter(nameof(SkipWarning), value, typeof(IOldPlatformWarningSettings));
			}
		}
		public int DisplayCount
		{
			get
			{
				return (int)InvokePropertyGetter(nameof(DisplayCount), typeof(IOldPlatformWarningSettings));
			}
			set
			{
				InvokePropertySetter(nameof(DisplayCount), value, typeof(IOldPlatformWarningSettings));
			}
		}
		public DateTime LastDisplay
		{
			get
			{
				// LastDisplay is also a member of IOldRateUsSettings; here it is keyed by
				// typeof(IOldPlatformWarningSettings).
				return (DateTime)InvokePropertyGetter(nameof(LastDisplay), typeof(IOldPlatformWarningSettings));
			}
			set
			{
				InvokePropertySetter(nameof(LastDisplay), value, typeof(IOldPlatformWarningSettings));
			}
		}
		public static IEnumerable<PropertyInfo> GetPropertyInfo()
		{
			if (propertyInfos == null)
			{
				propertyInfos = new List<PropertyInfo>();
                propertyInfos.Add(new PropertyInfo(nameof(SkipWarning), typeof(bool), null, null));
                propertyInfos.Add(new PropertyInfo(nameof(DisplayCount), typeof(int), null, null));
                propertyInfos.Add(new PropertyInfo(nameof(LastDisplay), typeof(DateTime), null, null));
			}
			return propertyInfos;
		}
	}

    /// <summary>
    /// Proxy for IOldRateUsSettings that forwards PropertyChanged subscriptions the same way
    /// IOldAuthorSettingsImpl does.
    /// </summary>
    internal class IOldRateUsSettingsImpl : InterfaceProxyBase, INotifyPropertyChanged, IOldRateUsSettings
	{
		private static List<PropertyInfo> propertyInfos;
		public IOldRateUsSettingsImpl(InterfaceInterceptor interfaceInterceptor)
			: base(interfaceInterceptor)
		{
		}
		public event PropertyChangedEventHandler PropertyChanged
		{
			add
			{
				InvokeEventAdd(nameof(PropertyChanged), value, typeof(INotifyPropertyChanged));
			}
			remove
			{
				InvokeEventRemove(nameof(PropertyChanged), value, typeof(INotifyPropertyChanged));
			}
		}
		public int ProductLaunches
		{
			get
			{
				return (int)InvokePropertyGetter(nameof(ProductLaunches), typeof(IOldRateUsSettings));
			}
			set
			{
				InvokePropertySetter(nameof(ProductLaunches), value, typeof(IOldRateUsSettings));
			}
		}
		public DateTime LastDisplay
		{
			get
			{
				return (DateTime)InvokePropertyGetter(nameof(LastDisplay), typeof(IOldRateUsSettings));
			}
			set
			{
				InvokePropertySetter(nameof(LastDisplay), value, typeof(IOldRateUsSettings));
			}
		}
		public int LastRatedSurveyVersion
		{
			get
			{
				return (int)InvokePropertyGetter(nameof(LastRatedSurveyVersion), typeof(IOldRateUsSettings));
			}
			set
			{
				InvokePropertySetter(nameof(LastRatedSurveyVersion), value, typeof(IOldRateUsSettings));
			}
		}
		public int CurrentSurveyVersion
		{
			get
			{
				return (int)InvokePropertyGetter(nameof(CurrentSurveyVersion), typeof(IOldRateUsSettings));
			}
			set
			{
				InvokePropertySetter(nameof(CurrentSurveyVersion), value, typeof(IOldRateUsSettings));
			}
		}
		/// <summary>
		/// Four entries in declaration order: ProductLaunches, LastDisplay, LastRatedSurveyVersion
		/// and CurrentSurveyVersion; the event is again left out.
		/// </summary>
		public static IEnumerable<PropertyInfo> GetPropertyInfo()
		{
			if (propertyInfos == null)
			{
				propertyInfos = new List<PropertyInfo>();
                propertyInfos.Add(new PropertyInfo(nameof(ProductLaunches), typeof(int), null, null));
                propertyInfos.Add(new PropertyInfo(nameof(LastDisplay), typeof(DateTime), null, null));
                propertyInfos.Add(new PropertyInfo(nameof(LastRatedSurveyVersion), typeof(int), null, null));
                propertyInfos.Add(new PropertyInfo(nameof(CurrentSurveyVersion), typeof(int), null, null));
			}
			return propertyInfos;
		}
	}

    /// <summary>
    /// Proxy whose only member is a get-only collection of IWindowPlacement nodes.
    /// </summary>
    internal class IOldDialogSettingsImpl : InterfaceProxyBase, IOldDialogSettings
	{
		private static List<PropertyInfo> propertyInfos;
		public IOldDialogSettingsImpl(InterfaceInterceptor interfaceInterceptor)
			: base(interfaceInterceptor)
		{
		}
		/// <summary>
		/// No setter, so callers cannot replace the collection through this proxy; they can only
		/// use the IItemCollection the interceptor returns.
		/// </summary>
		public IItemCollection<IWindowPlacement> WindowPlacements
		{
			get
			{
				return (IItemCollection<IWindowPlacement>)InvokePropertyGetter(nameof(WindowPlacements), typeof(IOldDialogSettings));
			}
		}
		public static IEnumerable<PropertyInfo> GetPropertyInfo()
		{
			if (propertyInfos == null)
			{
				propertyInfos = new List<PropertyInfo>();
                // Listed like any other property even though it has no setter; nothing in the
                // entry marks it read-only.
                propertyInfos.Add(new PropertyInfo(nameof(WindowPlacements), typeof(IItemCollection<IWindowPlacement>), null, null));
			}
			return propertyInfos;
		}
	}

    /// <summary>
    /// Proxy for one window placement: a name, a WPF WindowState, a get-only IRect and a writable
    /// ISize.
    /// </summary>
    internal class IWindowPlacementImpl : InterfaceProxyBase, IWindowPlacement
	{
		private static List<PropertyInfo> propertyInfos;
		public IWindowPlacementImpl(InterfaceInterceptor interfaceInterceptor)
			: base(interfaceInterceptor)
		{
		}
		public string Name
		{
			get
			{
				return (string)InvokePropertyGetter(nameof(Name), typeof(IWindowPlacement));
			}
			set
			{
				InvokePropertySetter(nameof(Name), value, typeof(IWindowPlacement));
			}
		}
		/// <summary>
		/// Fully qualified because System.Windows is not imported in this file; the cast unboxes to
		/// that enum type.
		/// </summary>
		public System.Windows.WindowState WindowState
		{
			get
			{
				return (System.Windows.WindowState)InvokePropertyGetter(nameof(WindowState), typeof(IWindowPlacement));
			}
			set
			{
				InvokePropertySetter(nameof(WindowState), value, typeof(IWindowPlacement));
			}
		}
		/// <summary>
		/// Get-only, unlike Size below, so the reference cannot be reassigned here; the returned
		/// IRect still has setters for Left, Top, Width and Height.
		/// </summary>
		public IRect RestoreBounds
		{
			get
			{
				return (IRect)InvokePropertyGetter(nameof(RestoreBounds), typeof(IWindowPlacement));
			}
		}
		public ISize Size
		{
			get
			{
				return (ISize)InvokePropertyGetter(nameof(Size), typeof(IWindowPlacement));
			}
			set
			{
				InvokePropertySetter(nameof(Size), value, typeof(IWindowPlacement));
			}
		}
		public static IEnumerable<PropertyInfo> GetPropertyInfo()
		{
			if (propertyInfos == null)
			{
				propertyInfos = new List<PropertyInfo>();
                propertyInfos.Add(new PropertyInfo(nameof(Name), typeof(string), null, null));
                propertyInfos.Add(new PropertyInfo(nameof(WindowState), typeof(System.Windows.WindowState), null, null));
                // RestoreBounds is listed as well, so the list covers get-only and writable
                // properties alike.
                propertyInfos.Add(new PropertyInfo(nameof(RestoreBounds), typeof(IRect), null, null));
                propertyInfos.Add(new PropertyInfo(nameof(Size), typeof(ISize), null, null));
			}
			return propertyInfos;
		}
	}

    /// <summary>
    /// Proxy for a rectangle of four doubles, reachable as IWindowPlacement.RestoreBounds.
    /// </summary>
    internal class IRectImpl : InterfaceProxyBase, IRect
	{
		private static List<PropertyInfo> propertyInfos;
		public IRectImpl(InterfaceInterceptor interfaceInterceptor)
			: base(interfaceInterceptor)
		{
		}
		public double Left
		{
			get
			{
				return (double)InvokePropertyGetter(nameof(Left), typeof(IRect));
			}
			set
			{
				InvokePropertySetter(nameof(Left), value, typeof(IRect));
			}
		}
		public double Top
		{
			get
			{
				return (double)InvokePropertyGetter(nameof(Top), typeof(IRect));
			}
			set
			{
				InvokePropertySetter(nameof(Top), value, typeof(IRect));
			}
		}
		public double Width
		{
			get
			{
				// Width and Height also exist on ISize; the typeof(IRect) argument ties these
				// calls to the rectangle interface.
				return (double)InvokePropertyGetter(nameof(Width), typeof(IRect));
			}
			set
			{
				InvokePropertySetter(nameof(Width), value, typeof(IRect));
			}
		}
		public double Height
		{
			get
			{
				return (double)InvokePropertyGetter(nameof(Height), typeof(IRect));
			}
			set
			{
				InvokePropertySetter(nameof(Height), value, typeof(IRect));
			}
		}
		public static IEnumerable<PropertyInfo> GetPropertyInfo()
		{
			if (propertyInfos == null)
			{
				propertyInfos = new List<PropertyInfo>();
                propertyInfos.Add(new PropertyInfo(nameof(Left), typeof(double), null, null));
                propertyInfos.Add(new PropertyInfo(nameof(Top), typeof(double), null, null));
                propertyInfos.Add(new PropertyInfo(nameof(Width), typeof(double), null, null));
                propertyInfos.Add(new PropertyInfo(nameof(Height), typeof(double), null, null));
			}
			return propertyInfos;
		}
	}

    /// <summary>
    /// Proxy for a size of two doubles, reachable as IWindowPlacement.Size; unlike RestoreBounds,
    /// that property can be replaced through its setter.
    /// </summary>
    internal class ISizeImpl : InterfaceProxyBase, ISize
	{
		private static List<PropertyInfo> propertyInfos;
		public ISizeImpl(InterfaceInterceptor interfaceInterceptor)
			: base(interfaceInterceptor)
		{
		}
		public double Width
		{
			get
			{
				// A getter cast of double needs a boxed double; a boxed float or int from the
				// interceptor would throw InvalidCastException.
				return (double)InvokePropertyGetter(nameof(Width), typeof(ISize));
			}
			set
			{
				InvokePropertySetter(nameof(Width), value, typeof(ISize));
			}
		}
		public double Height
		{
			get
			{
				return (double)InvokePropertyGetter(nameof(Height), typeof(ISize));
			}
			set
			{
				InvokePropertySetter(nameof(Height), value, typeof(ISize));
			}
		}
		public static IEnumerable<PropertyInfo> GetPropertyInfo()
		{
			if (propertyInfos == null)
			{
				propertyInfos = new List<PropertyInfo>();
                propertyInfos.Add(new PropertyInfo(nameof(Width), typeof(double), null, null));
                // Width then Height, the same order and types as in IRect's list but keyed by
                // ISize in the getters and setters.
                propertyInfos.Add(new PropertyInfo(nameof(Height), typeof(double), null, null));
			}
			return propertyInfos;
		}
	}
}
