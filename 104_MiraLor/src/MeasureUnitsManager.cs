/*
 * Converts lengths between twips, inches, WPF Rect/Point/Size/Thickness values and a table of
 * named units, formats and parses number-with-unit strings, and tracks the user's chosen measure
 * unit. Conversions between table units run through one scale-and-shift formula over the shared
 * UnitsCollection table, with optional rounding to a per-unit step. The user unit is loaded lazily
 * from an ISharedSettingsRepository resolved through the service locator. The first read of
 * SelectedUserUnit or CurrentUserMeasureUnit subscribes to settings changes and loads the stored
 * value. Later changes come back through that subscription, which refreshes the cached unit and
 * raises MeasureUnitChanged and StaticPropertyChanged. All state is static and shared by every
 * caller.
 */
using MiraLor.MeasurementUnits;
using QuareFen.Configuration.LocalStorageSettings;
using QuareFen.Localization.Resources;
using OfficeSuite.Settings;
using CommonServiceLocator;
using quarefen;
using static quarefen.MeasureTypes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Windows;

namespace MiraLor
{
    /// <summary>
    /// Static so that the To... methods in the conversion region can act as extension methods
    /// called on the unit values themselves.
    /// </summary>
    public static class MeasureUnitsManager
    {
        /// <summary>
        /// With rounding, the twip count goes through TwipsToInch, which converts via the units
        /// table and rounds to the inch step of 0.01, giving two decimals: 1000 twips → 1000 / 1440
        /// = 0.6944 → 0.69. Without rounding, the type's own explicit conversion decides the
        /// result.
        /// </summary>
        public static Inches TwipsToInches(Twips twips, bool rounding = true)
        {
            if (rounding == false)
            {
                return (Inches)twips;
            }

            return new Inches(TwipsToInch(twips.Value));
        }

        /// <summary>
        /// With rounding, InchToTwips converts through the table and rounds to whole twips: 0.3333
        /// inch → 479.95 → 480. Math.Round uses banker's rounding by default, so an exact half goes
        /// to the even twip. Without rounding, the type's explicit conversion decides the result.
        /// </summary>
        public static Twips InchesToTwips(Inches inches, bool rounding = true)
        {
            if (rounding == false)
            {
                return (Twips)inches;
            }

            return new Twips(InchToTwips(inches.Value));
        }

        /// <summary>
        /// Origin and size are converted separately with the same rounding flag, so each of the
        /// four numbers is rounded on its own.
        /// </summary>
        public static InchesRect TwipsRectToInchesRect(TwipsRect twipsRect, bool rounding = true)
        {
            return new InchesRect(TwipsPointToInchesPoint(twipsRect.origin, rounding), TwipsSizeToInchesSize(twipsRect.size, rounding));
        }

        /// <summary>
        /// Same split as TwipsRectToInchesRect in the other direction: origin and size each go
        /// through InchesToTwips one coordinate at a time.
        /// </summary>
        public static TwipsRect InchesRectToTwipsRect(InchesRect inchesRect, bool rounding = true)
        {
            return new TwipsRect(InchesPointToTwipsPoint(inchesRect.origin, rounding), InchesSizeToTwipsSize(inchesRect.size, rounding));
        }

        /// <summary>
        /// Each axis is converted independently by TwipsToInches with the caller's rounding choice.
        /// </summary>
        public static InchesPoint TwipsPointToInchesPoint(TwipsPoint twipsPoint, bool rounding = true)
        {
            return new InchesPoint(TwipsToInches(twipsPoint.x, rounding), TwipsToInches(twipsPoint.y, rounding));
        }

        public static TwipsPoint InchesPointToTwipsPoint(InchesPoint inchesPoint, bool rounding = true)
        {
            return new TwipsPoint(InchesToTwips(inchesPoint.x, rounding), InchesToTwips(inchesPoint.y, rounding));
        }

        public static InchesSize TwipsSizeToInchesSize(TwipsSize twipsSize, bool rounding = true)
        {
            return new InchesSize(TwipsToInches(twipsSize.width, rounding), TwipsToInches(twipsSize.height, rounding));
        }

        public static TwipsSize InchesSizeToTwipsSize(InchesSize inchesSize, bool rounding = true)
        {
            return new TwipsSize(InchesToTwips(inchesSize.width, rounding), InchesToTwips(inchesSize.height, rounding));
        }

        /// <summary>
        /// The four sides are converted independently in left, top, right, bottom order, matching
        /// the constructor's argument order.
        /// </summary>
        public static InchesThickness TwipsThicknessToInchesThickness(TwipsThickness twipsThickness, bool rounding = true)
        {
            return new InchesThickness(TwipsToInches(twipsThickness.left, rounding), TwipsToInches(twipsThickness.top, rounding), TwipsToInches(twipsThickness.right, rounding), TwipsToInches(twipsThickness.bottom, rounding));
        }

        public static TwipsThickness InchesThicknessToTwipsThickness(InchesThickness inchesThickness, bool rounding = true)
        {
            return new TwipsThickness(InchesToTwips(inchesThickness.left, rounding), InchesToTwips(inchesThickness.top, rounding), InchesToTwips(inchesThickness.right, rounding), InchesToTwips(inchesThickness.bottom, rounding));
        }

        /// <summary>
        /// Copies the inch numbers into a WPF Rect without scaling, so the resulting Rect is
        /// measured in inches, not device-independent pixels.
        /// </summary>
        public static Rect InchesRectToRect(InchesRect inchesRect)
        {
            return new Rect(InchesPointToPoint(inchesRect.origin), InchesSizeToSize(inchesRect.size));

        }

        /// <summary>
        /// Likewise the Rect's coordinates are raw twip counts, not WPF pixels; TwipsPointToIpPoint
        /// is the method that scales to pixels.
        /// </summary>
        public static Rect TwipsRectToRect(TwipsRect twipsRect)
        {
            return new Rect(TwipsPointToPoint(twipsRect.origin), TwipsSizeToSize(twipsRect.size));
        }

        public static Point InchesPointToPoint(InchesPoint inchesPoint)
        {
            return new Point(inchesPoint.x.Value, inchesPoint.y.Value);
        }

        public static Point TwipsPointToPoint(TwipsPoint twipsPoint)
        {
            // Both coordinates stay raw twip counts; no unit conversion happens here.
            return new Point(twipsPoint.x.Value, (double) twipsPoint.y.Value);
        }

        /// <summary>
        /// Unlike TwipsPointToPoint, this scales to device-independent pixels through Convert:
        /// twips / 1440 × 96, rounded to whole pixels by the DIP step of 1. For example 1440 twips
        /// → 96 and 100 twips → 6.67 → 7.
        /// </summary>
        public static Point TwipsPointToIpPoint(TwipsPoint twipsPoint)
        {
            return new Point(ToDIP(twipsPoint.x), ToDIP(twipsPoint.y));
        }

        public static Size InchesSizeToSize(InchesSize inchesSize)
        {
            return new Size(inchesSize.width.Value, inchesSize.height.Value);
        }

        /// <summary>
        /// Produces a Size in twips, with no scaling to pixels.
        /// </summary>
        public static Size TwipsSizeToSize(TwipsSize twipsSize)
        {
            return new Size(twipsSize.width.Value, (double) twipsSize.height.Value);            
        }

        public static Thickness InchesThicknessToThickness(InchesThickness inchesThickness)
        {
            return new Thickness(inchesThickness.left.Value, inchesThickness.top.Value, inchesThickness.right.Value, inchesThickness.bottom.Value);
        }

        /// <summary>
        /// Produces a Thickness in twips; WPF layout reading it as pixels would see the raw counts.
        /// </summary>
        public static Thickness TwipsThicknessToThickness(TwipsThickness twipsThickness)
        {
            return new Thickness(twipsThickness.left.Value, twipsThickness.top.Value, twipsThickness.right.Value, (double) twipsThickness.bottom.Value);
        }

        /// <summary>
        /// Treats the Rect's numbers as inches; Location and Size go through PointToInchesPoint and
        /// SizeToInchesSize.
        /// </summary>
        public static InchesRect RectToInchesRect(Rect rInches, bool rounding = true)
        {
            return new InchesRect(PointToInchesPoint(rInches.Location), SizeToInchesSize(rInches.Size));
        }

        /// <summary>
        /// Treats the Rect's numbers as twips; every coordinate passes through the private ToTwips
        /// with its default rounding before becoming an int.
        /// </summary>
        public static TwipsRect RectToTwipsRect(Rect rTwips, bool rounding = true)
        {
            return new TwipsRect(PointToTwipsPoint(rTwips.Location), SizeToTwipsSize(rTwips.Size));
        }

        /// <summary>
        /// Each coordinate is wrapped by the private ToInches(double) overload, chosen over the
        /// public Twips extension by argument type; no scaling happens.
        /// </summary>
        public static InchesPoint PointToInchesPoint(Point pInches, bool rounding = true)
        {
            return new InchesPoint(ToInches(pInches.X, rounding), ToInches(pInches.Y, rounding));
        }

        /// <summary>
        /// Each coordinate goes through ToTwips(double), which rounds to the decimal places implied
        /// by TwipsPrecision and then lets the int cast drop any fraction left.
        /// </summary>
        public static TwipsPoint PointToTwipsPoint(Point pTwips, bool rounding = true)
        {
            return new TwipsPoint(ToTwips(pTwips.X), ToTwips(pTwips.Y));
        }

        public static InchesSize SizeToInchesSize(Size sInches, bool rounding = true)
        {
            return new InchesSize(ToInches(sInches.Width, rounding), ToInches(sInches.Height, rounding));
        }

        public static TwipsSize SizeToTwipsSize(Size sTwips, bool rounding = true)
        {
            return new TwipsSize(ToTwips(sTwips.Width), ToTwips(sTwips.Height));
        }

        public static InchesThickness ThicknessToInchesThickness(Thickness tInches, bool rounding = true)
        {
            return new InchesThickness(ToInches(tInches.Left, rounding), ToInches(tInches.Top, rounding), ToInches(tInches.Right, rounding), ToInches(tInches.Bottom, rounding));
        }

        public static TwipsThickness ThicknessToTwipsThickness(Thickness tTwips, bool rounding = true)
        {
            return new TwipsThickness(ToTwips(tTwips.Left), ToTwips(tTwips.Top), ToTwips(tTwips.Right), ToTwips(tTwips.Bottom));
        }

        #region Conversion of parameters of units
        /// <summary>
        /// Extension form of TwipsToInches, so callers can write twips.ToInches(); every wrapper in
        /// this region forwards its arguments unchanged to the matching static method above.
        /// </summary>
        public static Inches ToInches(this Twips twips, bool rounding = true)
        {
	        return TwipsToInches(twips, rounding);
        }

        public static Twips ToTwips(this Inches inches, bool rounding = true)
        {
	        return InchesToTwips(inches, rounding);
        }

        public static InchesRect ToInchesRect(this TwipsRect twipsRect, bool rounding = true)
        {
	        return TwipsRectToInchesRect(twipsRect, rounding);
        }

        public static TwipsRect ToTwipsRect(this InchesRect inchesRect, bool rounding = true)
        {
	        return InchesRectToTwipsRect(inchesRect, rounding);
        }

        public static InchesPoint ToInchesPoint(this TwipsPoint twipsPoint, bool rounding = true)
        {
	        return TwipsPointToInchesPoint(twipsPoint, rounding);
        }

        public static TwipsPoint ToTwipsPoint(this InchesPoint inchesPoint, bool rounding = true)
        {
	        return InchesPointToTwipsPoint(inchesPoint, rounding);
        }

        public static InchesSize ToInchesSize(this TwipsSize twipsSize, bool rounding = true)
        {
	        return TwipsSizeToInchesSize(twipsSize, rounding);
        }

        public static TwipsSize ToTwipsSize(this InchesSize inchesSize, bool rounding = true)
        {
	        return InchesSizeToTwipsSize(inchesSize, rounding);
        }

        public static InchesThickness ToInchesThickness(this TwipsThickness twipsThickness, bool rounding = true)
        {
	        return TwipsThicknessToInchesThickness(twipsThickness, rounding);
        }

        public static TwipsThickness ToTwipsThickness(this InchesThickness inchesThickness, bool rounding = true)
        {
	        return InchesThicknessToTwipsThickness(inchesThickness, rounding);
        }


        /// <summary>
        /// The Rect, Point and Size overloads copy raw values, so the result carries whatever unit
        /// the source struct used.
        /// </summary>
        public static Rect ToRect(this TwipsRect twipsRect)
        {
	        return TwipsRectToRect(twipsRect);
        }

        public static Rect ToRect(this InchesRect inchesRect)
        {
	        return InchesRectToRect(inchesRect);
        }

        public static Point ToPoint(this TwipsPoint twipsPoint)
        {
	        return TwipsPointToPoint(twipsPoint);
        }

        /// <summary>
        /// Extension form of TwipsPointToIpPoint; the result is in device-independent pixels,
        /// unlike ToPoint.
        /// </summary>
        public static Point ToIpPoint(this TwipsPoint twipsPoint)
        {
            return TwipsPointToIpPoint(twipsPoint);
        }

        public static Point ToPoint(this InchesPoint inchesPoint)
        {
	        return InchesPointToPoint(inchesPoint);
        }

        public static Size ToSize(this TwipsSize twipsSize)
        {
	        return TwipsSizeToSize(twipsSize);
        }

        public static Size ToSize(this InchesSize inchesSize)
        {
	        return InchesSizeToSize(inchesSize);
        }

        /// <summary>
        /// A plain Rect carries no unit, so this extension simply assumes its numbers are already
        /// inches.
        /// </summary>
        public static InchesRect ToInchesRect(this Rect rTwips, bool rounding = true)
        {
	        return RectToInchesRect(rTwips, rounding);
        }

        public static TwipsRect ToTwipsRect(this Rect rInches, bool rounding = true)
        {
	        return RectToTwipsRect(rInches, rounding);
        }

        public static InchesPoint ToInchesPoint(this Point pInches, bool rounding = true)
        {
	        return PointToInchesPoint(pInches, rounding);
        }

        /// <summary>
        /// Assumes the Point already holds twip values; PointToTwipsPoint decides how fractions are
        /// handled.
        /// </summary>
        public static TwipsPoint ToTwipsPoint(this Point pTwips, bool rounding = true)
        {
	        return PointToTwipsPoint(pTwips, rounding);
        }

        public static InchesSize ToInchesSize(this Size sInches, bool rounding = true)
        {
	        return SizeToInchesSize(sInches, rounding);
        }

        public static TwipsSize ToTwipsSize(this Size sTwips, bool rounding = true)
        {
	        return SizeToTwipsSize(sTwips, rounding);
        }

        public static InchesThickness ToInchesThickness(this Thickness tInches, bool rounding = true)
        {
	        return ThicknessToInchesThickness(tInches, rounding);
        }

        public static TwipsThickness ToTwipsThickness(this Thickness tTwips, bool rounding = true)
        {
	        return ThicknessToTwipsThickness(tTwips, rounding);
        }

        #endregion

        /// <summary>
        /// Wraps a plain number without scaling it, so the caller must already hold an inch value.
        /// </summary>
        private static Inches ToInches(double inches, bool rounding = true)
        {
            if (rounding == false)
            {
                return new Inches(inches);
            }

            return new Inches(ApplyRounding(inches, RoundingMode.None, InchPrecision));
        }

        /// <summary>
        /// Takes a plain double rather than a unit type, so it never scales; it only turns a twip
        /// count into a Twips value.
        /// </summary>
        private static Twips ToTwips(double twips, bool rounding = true)
        {
            if (rounding == false)
            {
                // This branch ends in an int cast, which truncates toward zero: 2.9 → 2 and -2.9
                // → -2. The second branch rounds to the nearest twip step before the cast.
                return new Twips((int)twips);
            }

            return new Twips((int) ApplyRounding(twips, RoundingMode.RoundToNearest, TwipsPrecision));
        }

        /// <summary>
        /// Uses the float Convert overload, which rounds to the DIP unit's step from the table.
        /// </summary>
        private static float ToDIP(Twips twips)
        {
            return Convert(UnitType.Twips, UnitType.DIP, (float)twips.Value);
        }

        /// <summary>
        /// Read once during type initialization from a fixed slot of the units table. Because this
        /// initializer calls UnitsCollection, the table exists before any static field is first
        /// read, which is why later code can index _unitsCollection directly without the getter's
        /// null check.
        /// </summary>
        static float InchPrecision
        {
	        get;
        } = UnitsCollection[7].RoundingPrecisionDecimals;

        /// <summary>
        /// Same pattern as InchPrecision from another fixed slot; it is the rounding step used by
        /// the private ToTwips.
        /// </summary>
        static float TwipsPrecision
        {
	        get;
        } = UnitsCollection[8].RoundingPrecisionDecimals;

        #region QuareFenUnits
        /// <summary>
        /// Assigned only here and exposed read-only through SystemMeasureUnit.
        /// </summary>
        private static UnitType _systemMeasureUnit = UnitType.Inch;

        /// <summary>
        /// Built on first access by UnitsCollection. It has no initializer of its own, so the table
        /// built while initializing InchPrecision is not reset by later field initializers.
        /// </summary>
        private static Unit[] _unitsCollection;

        /// <summary>
        /// Three states matter: null means not loaded yet and makes the next getter read call
        /// InitUserUnit, None means follow the culture's unit, and any other value is the chosen
        /// unit.
        /// </summary>
        private static UnitType? _currentUserMeasureUnit = null;
        /// <summary>
        /// Cached list of unit labels, built once, so labels localized at first access stay fixed
        /// afterwards.
        /// </summary>
        private static string[] userUnitsCollection;
        private static RoundingMode _typeOfRounding = RoundingMode.RoundToNearest;
        private static float _roundingPrecisionDecimals = 0.1f;
        /// <summary>
        /// Filled lazily by the SettingsRepository property.
        /// </summary>
        private static ISharedSettingsRepository settingsRepository;

        /// <summary>
        /// Guards InitUserUnit_PropertyChanged so the settings subscription is made only once.
        /// </summary>
        private static bool _userUnit_PropertyChangedInitialized = false;

        /// <summary>
        /// Computed once, on the first read of CurrentCultureMeasureUnits, so a later change of
        /// CurrentCulture is not picked up. If constructing RegionInfo for the culture name throws,
        /// the catch picks Centimeter.
        /// </summary>
        private static Lazy<UnitType> _currentCultureMeasureUnits = new Lazy<UnitType>(() =>
        {
            try
            {
                if (new RegionInfo(CultureInfo.CurrentCulture.Name).IsMetric == true)
                {
                    return UnitType.Centimeter;
                }
                else
                {
                    return UnitType.Inch;
                }
            }
            catch
            {
                return UnitType.Centimeter;
            }
        });

        /// <summary>
        /// Raised when the user measure unit is changed to the <see cref="SelectedUserUnit"/> notifying.
        /// </summary>
        public static event EventHandler<PropertyChangedEventArgs> StaticPropertyChanged;

        /// <summary>
        /// Raised when the measure unit has changed.
        /// </summary>
        public static event EventHandler MeasureUnitChanged;

		/// <summary>
		/// Resolved from ServiceLocator.Current on first use and cached in settingsRepository, so
		/// the locator must be configured before any user-unit or settings member is touched.
		/// </summary>
		private static ISharedSettingsRepository SettingsRepository
		{
			get
			{
				return settingsRepository ?? (settingsRepository = ServiceLocator.Current.GetInstance<ISharedSettingsRepository>());
			}
		}

		/// <summary>
		/// Builds the table once, sized by the number of UnitType names and filled by casting each
		/// UnitType to its array index. The numeric argument reads as the count of that unit per
		/// inch for lengths (25.4 mm, 1440 twips, 96 DIP) or per radian for angles, the factor
		/// Convert divides and multiplies by; the last argument is the rounding step.
		/// </summary>
		public static Unit[] UnitsCollection
        {
            get
            {
                if (_unitsCollection == null)
                {
                    _unitsCollection = new Unit[Enum.GetNames(typeof(UnitType)).Length];

                    // The UnitType.None slot is filled with an entry whose Type is Inch rather
                    // than being left null.
                    _unitsCollection[(int)UnitType.None] = new Unit("inch", "".ToString(), "".ToString(), 1, 0, UnitType.Inch, 0.01f);
                    _unitsCollection[(int)UnitType.Millimeter] = new Unit(SharedStrings.UnitFullName_MM, SharedStrings.UnitShortName_MM, "mm".ToString(), 25.4, 0, UnitType.Millimeter, 0.1f);
                    _unitsCollection[(int)UnitType.Centimeter] = new Unit(SharedStrings.UnitFullName_CM, SharedStrings.UnitShortName_CM, "cm".ToString(), 2.54, 0, UnitType.Centimeter, 0.01f);
                    _unitsCollection[(int)UnitType.Meter] = new Unit(SharedStrings.UnitFullName_M, SharedStrings.UnitShortName_M, "m".ToString(), 0.0254, 0, UnitType.Meter, 0.0001f);
                    _unitsCollection[(int)UnitType.Point] = new Unit(SharedStrings.UnitFullName_Points, SharedStrings.UnitShortName_Points, "pt".ToString(), 72, 0, UnitType.Point, 0.1f);
                    _unitsCollection[(int)UnitType.Point2] = new Unit(SharedStrings.UnitFullName_Points, SharedStrings.UnitShortName_Points, "pt".ToString(), 72, 0, UnitType.Point2, 0.01f);
                    _unitsCollection[(int)UnitType.Pica] = new Unit(SharedStrings.UnitFullName_Picas, SharedStrings.UnitShortName_Picas, "pi".ToString(), 6, 0, UnitType.Pica, 0.01f);
                    // The last string holds three comma-separated forms, including the
                    // double-quote mark; ParseUnit splits such lists on commas and accepts any one
                    // of them.
                    _unitsCollection[(int)UnitType.Inch] = new Unit(SharedStrings.UnitFullName_Inch, InternationalStrings.UnitShortName_Inch, "\",in,inch".ToString(), 1, 0, UnitType.Inch, 0.01f);
                    _unitsCollection[(int)UnitType.Twips] = new Unit(SharedStrings.UnitFullName_Twips, SharedStrings.UnitShortName_Twips, "tw".ToString(), 1440, 0, UnitType.Twips, 1);
                    _unitsCollection[(int)UnitType.Percentage] = new Unit(SharedStrings.UnitFullName_Percentage, SharedStrings.UnitShortName_Percentage, "%".ToString(), 1, 0, UnitType.Percentage, 0.1f);
                    // 360 / (2π) ≈ 57.2958 degrees per radian, so converting π/2 from Radian to
                    // Degree gives (π/2) / 1 × 57.2958 = 90.
                    _unitsCollection[(int)UnitType.Degree] = new Unit(SharedStrings.UnitFullName_Degree, SharedStrings.UnitShortName_Degree, "°".ToString(), 360 / (2 * Math.PI), 0, UnitType.Degree, 0.1f);
                    _unitsCollection[(int)UnitType.Radian] = new Unit(SharedStrings.UnitFullName_Radian, SharedStrings.UnitShortName_Radian, "rad".ToString(), 1, 0, UnitType.Radian, 0.001f);
                    _unitsCollection[(int)UnitType.HundredthsOfInch] = new Unit(InternationalStrings.UnitFullName_HundredthsOfAnInch, InternationalStrings.UnitShortName_HOAI, "hoai".ToString(), 100, 0, UnitType.HundredthsOfInch, 1);
                    _unitsCollection[(int)UnitType.DIP] = new Unit(InternationalStrings.UnitFullName_DeviceIndependentPixels, InternationalStrings.UnitShortName_DIP, "dip".ToString(), 96, 0, UnitType.DIP, 1);
                }

                return _unitsCollection;
            }
        }
        
        /// <summary>
        /// Six labels in fixed order: a system-default entry naming the culture's unit, then inch,
        /// millimeter, centimeter, point and pica. Index 0 is the label SelectedUserUnit returns
        /// for UnitType.None and the one SetUserUnit maps back to an empty name.
        /// </summary>
        public static string[] UserUnitsCollection
        {
            get
            {

                if (userUnitsCollection == null)
                {
                    userUnitsCollection = new string[6];

                    // Reading UnitsCollection here also makes sure the table exists before
                    // _unitsCollection is indexed directly below.
                    if (UnitsCollection != null)
                    {
                        int index = 0;
                        // The default label combines the localized system-default text with the
                        // centimeter name in a metric culture; any other culture result shows the
                        // inch name.
                        userUnitsCollection[index++] = SharedStrings.SystemDefault + ": " + 
                            (CurrentCultureMeasureUnits == UnitType.Centimeter ? _unitsCollection[(int)UnitType.Centimeter].Name : _unitsCollection[(int)UnitType.Inch].Name);
                        userUnitsCollection[index++] = _unitsCollection[(int)UnitType.Inch].Name;
                        userUnitsCollection[index++] = _unitsCollection[(int)UnitType.Millimeter].Name;
                        userUnitsCollection[index++] = _unitsCollection[(int)UnitType.Centimeter].Name;
                        userUnitsCollection[index++] = _unitsCollection[(int)UnitType.Point].Name;
                        userUnitsCollection[index++] = _unitsCollection[(int)UnitType.Pica].Name;
                    }
                }

                return userUnitsCollection;
            }
        }

        /// <summary>
        /// Returns a label from the same set of unit names as UserUnitsCollection, so the result
        /// can be compared with its entries.
        /// </summary>
        public static string SelectedUserUnit
        {
            get
            {                
                // A null cache means nothing has been loaded yet; subscribing before the load
                // means a change written after the load still reaches the handler.
                if (_currentUserMeasureUnit == null)
                {                    
                    InitUserUnit_PropertyChanged();
                    InitUserUnit();
                }

                string name = string.Empty;

                if (_currentUserMeasureUnit != null)
                {
                    // None stands for the system default, which is shown with the culture-based
                    // label at index 0 rather than a unit name.
                    if (_currentUserMeasureUnit == UnitType.None)
                    {
                        return UserUnitsCollection[0];
                    }
                    else
                    {
                        // The table's Name is the same localized full name that
                        // UserUnitsCollection lists, so the returned text matches one of its
                        // entries.
                        name = _unitsCollection[(int)_currentUserMeasureUnit].Name;
                    }
                }

                // Reading the stored name lazily defers the settings load until a name is actually
                // needed.
                if (string.IsNullOrEmpty(name))
                {
                    // Only reached when the cached unit has an empty name; falls back to the
                    // stored name, read lazily through the settings service.
                    name = SettingsRepository.Read<IMeasureUnitsSettings>(DataLoadingMode.Lazy).UnitName;
                }

                if (!string.IsNullOrEmpty(name))
                {
                    return name;
                }

                // Falls back to the system-default label when neither the cached unit nor the
                // stored settings supply a name.
                return UserUnitsCollection[0];
            }

            // The setter only persists the choice; the cached unit changes when InitUserUnit runs
            // again, as the settings-change handler does.
            set
            {
                SetUserUnit(value);
            }
        }

        public static UnitType SystemMeasureUnit
        {
            get
            {
                return _systemMeasureUnit;
            }
        }

        /// <summary>
        /// Never returns None; the value is resolved once from the current region (see
        /// _currentCultureMeasureUnits).
        /// </summary>
        public static UnitType CurrentCultureMeasureUnits
        {
            get
            {
                return _currentCultureMeasureUnits.Value;
            }
        }
        /// <summary>
        /// Resolves None to the culture's unit, so callers get a concrete unit such as Inch or
        /// Centimeter; the first read may load settings and raise MeasureUnitChanged.
        /// </summary>
        public static UnitType CurrentUserMeasureUnit
        {
            get
            {
                if (_currentUserMeasureUnit == null)
                {                   
                    InitUserUnit_PropertyChanged();
                    InitUserUnit();
                }

                if (_currentUserMeasureUnit == UnitType.None)
                {
                    return CurrentCultureMeasureUnits;
                }

                return (UnitType)_currentUserMeasureUnit;
            }
            // Sets the cache only: nothing is written to settings, no event is raised, and the
            // next settings notification can overwrite the value.
            set
            {
                _currentUserMeasureUnit = value;
            }
        }

        /// <summary>
        /// Plain get/set on a shared static value, so a change affects every caller in the process.
        /// </summary>
        public static RoundingMode TypeOfRounding
        {
            get
            {
                return _typeOfRounding;
            }
            set
            {
                _typeOfRounding = value;
            }
        }

        public static float RoundingPrecisionDecimals
        {
            get
            {
                return _roundingPrecisionDecimals;
            }
            set
            {
                _roundingPrecisionDecimals = value;
            }
        }

        #endregion

        #region User Measure Units
        
        /// <summary>
        /// Stores the user's choice from a label. The system-default label becomes an empty name,
        /// which GetUnitType turns into None. If the resolved type differs from the stored type,
        /// the type is saved and the stored name cleared so the type alone decides. Example:
        /// choosing the centimeter label while Inch is stored writes UnitType = Centimeter and
        /// UnitName = null.
        /// </summary>
        public static void SetUserUnit(string parameter)
        {
            string name = parameter;

            var settings = SettingsRepository.Read<IMeasureUnitsSettings>();

            if (!string.IsNullOrEmpty(name))
            {
                if (name == UserUnitsCollection[0])
                {
                    name = string.Empty;
                }

                // An unrecognized label also resolves to None, so it is compared and stored the
                // same way as the system default.
                UnitType type = GetUnitType(name);
                if (settings.UnitType != type)
                {
                    settings.UnitType = type;
                    settings.UnitName = null;

                    SettingsRepository.Write(settings);
                    return;
                }
            }

            // Reached when the label is null or empty, or when its type already matches; writing
            // only on a real difference keeps a repeated choice from writing settings again.
            if (settings.UnitName != name)
            {
                settings.UnitName = name;
                SettingsRepository.Write(settings);
            }
        }

        /// <summary>
        /// Rounds only when a unit is given and a mode other than None is passed; the step defaults
        /// to the unit's table precision. The number is formatted with the current culture and
        /// placed through the localized NumberAndUnitDisplayPosition format as argument 0, with the
        /// unit text as argument 1. With appendUnitName false, or a unit without display text, only
        /// the number is returned.
        /// </summary>
        public static string GetUnitDisplayString(float number, UnitType unit, bool appendUnitName = true, float? roundPrecisionDecimals = null, RoundingMode roundMode = RoundingMode.None)
        {
            string unitName = GetUnitDisplayName(unit);

            if (unit != UnitType.None)
            {
                if (roundPrecisionDecimals == null)
                {
                    roundPrecisionDecimals = _unitsCollection[(int)unit].RoundingPrecisionDecimals;
                }

                number = ApplyRounding(number, roundMode, roundPrecisionDecimals.Value);
            }

            if (unitName.Length == 0 || appendUnitName == false)
            {
                return $"{number}";
            }
            else
            {
                return string.Format(SharedStrings.NumberAndUnitDisplayPosition, number, unitName);
            }
        }

        /// <summary>
        /// Same flow as GetUnitDisplayString for doubles, with an optional fixed count of decimals:
        /// 2.5 with numDigitsAfterDecimal 2 becomes "2.50". The fixed format is applied after any
        /// rounding, so it can pad or round further.
        /// </summary>
        public static string GetUnitDisplayStringDouble(double number, UnitType unit, bool appendUnitName = true, float? roundPrecisionDecimals = null, RoundingMode roundMode = RoundingMode.None, int? numDigitsAfterDecimal = null)
        {
            string unitName = GetUnitDisplayName(unit);

            if (unit != UnitType.None)
            {
                if (roundPrecisionDecimals == null)
                {
                    roundPrecisionDecimals = _unitsCollection[(int)unit].RoundingPrecisionDecimals;
                }

                number = ApplyRounding(number, roundMode, roundPrecisionDecimals.Value);

            }

            string numberStr;
            if (numDigitsAfterDecimal != null)
            {
                numberStr = number.ToString($"F{numDigitsAfterDecimal.Value}");
            }
            else
            {
                numberStr = number.ToString();
            }

            if (unitName.Length == 0 || appendUnitName == false)
            {
                return numberStr;
            }
            else
            {
                return string.Format(SharedStrings.NumberAndUnitDisplayPosition, numberStr, unitName);
            }
        }

        /// <summary>
        /// Scans the table for the first entry of the requested Type that has both a name and an
        /// abbreviation, and returns the first comma-separated abbreviation. An abbreviation
        /// starting with a letter gets a leading space, so "12" reads as "12 cm", while "%" or "°"
        /// attach directly as "12%". UnitType.None, or no matching entry, gives an empty string.
        /// </summary>
        public static string GetUnitDisplayName(UnitType unit)
        {
            string displayName = string.Empty;
            if (unit != UnitType.None)
            {
                Unit[] units = UnitsCollection;
                if (units != null)
                {
                    foreach (Unit u in units)
                    {
                        if (u != null && u.Type == unit && !string.IsNullOrEmpty(u.Name) && !string.IsNullOrEmpty(u.Abbreviation))
                        {
                            string[] abbs = u.Abbreviation.Split(',');
                            if (abbs != null && abbs.Length != 0)
                            {
                                string dn = string.Empty;
                                if (abbs[0].Length > 0 && Char.IsLetter(abbs[0][0]))
                                {
                                    dn += " ";
                                }
                                dn += abbs[0];
                                return dn;
                            }
                            else
                            {
                                return string.Empty;
                            }
                        }
                    }
                }
            }
            return displayName;
        }

        /// <summary>
        /// Converts into the user's unit, with None resolved to the culture unit, using (value −
        /// from.Shift) / from.Scale × user.Scale + user.Shift and no rounding. Example with
        /// Centimeter as the user unit: 1440 twips → 1440 / 1440 × 2.54 = 2.54.
        /// </summary>
        public static double ConvertToPredefinedUserUnit(UnitType from, double value)
        {
            return (value - UnitsCollection[(int)from].Shift) / UnitsCollection[(int)from].Scale *
                UnitsCollection[(int)CurrentUserMeasureUnit].Scale + UnitsCollection[(int)CurrentUserMeasureUnit].Shift;
        }

        /// <summary>
        /// Inverse of ConvertToPredefinedUserUnit: the user's unit is the source and the given unit
        /// the target, again without rounding.
        /// </summary>
        public static double ConvertFromPredefinedUserUnit(UnitType to, double value)
        {
            return (value - UnitsCollection[(int)CurrentUserMeasureUnit].Shift) / UnitsCollection[(int)CurrentUserMeasureUnit].Scale *
                UnitsCollection[(int)to].Scale + UnitsCollection[(int)to].Shift;
        }

        /// <summary>
        /// Same formula as the double overload, computed in double and cast to float only at the
        /// end.
        /// </summary>
        public static float ConvertToPredefinedUserUnit(UnitType from, float value)
        {
            return (float)((value - UnitsCollection[(int)from].Shift) / UnitsCollection[(int)from].Scale *
                UnitsCollection[(int)CurrentUserMeasureUnit].Scale + UnitsCollection[(int)CurrentUserMeasureUnit].Shift);
        }

        public static float ConvertFromPredefinedUserUnit(UnitType to, float value)
        {
            return (float)((value - UnitsCollection[(int)CurrentUserMeasureUnit].Shift) / UnitsCollection[(int)CurrentUserMeasureUnit].Scale *
                UnitsCollection[(int)to].Scale + UnitsCollection[(int)to].Shift);
        }

        /// <summary>
        /// Rounds the scaled result to the number of decimals implied by the step, |log10(step)|,
        /// turned into an integer by Convert.ToInt32, so float steps such as 0.1f still give
        /// exactly 1. Example: 1000 twips to millimeters → 1000 / 1440 × 25.4 = 17.639 → 17.6 with
        /// the millimeter step 0.1. A step of 1 gives 0 decimals.
        /// </summary>
        public static double Convert(UnitType from, UnitType to, double value, float? roundingPrecisionOverride = null)
        {
            float precision = roundingPrecisionOverride ?? UnitsCollection[(int)to].RoundingPrecisionDecimals;

            double res = (value - UnitsCollection[(int)from].Shift) / UnitsCollection[(int)from].Scale *
                UnitsCollection[(int)to].Scale + UnitsCollection[(int)to].Shift;

            int decimals = System.Convert.ToInt32(Math.Abs(Math.Log10(precision)));

            return Math.Round(res, decimals);
        }

        /// <summary>
        /// Same formula as Convert, with the result left unrounded.
        /// </summary>
        public static double ConvertWithoutRounding(UnitType from, UnitType to, double value)
        {
	        return (value - UnitsCollection[(int)from].Shift) / UnitsCollection[(int)from].Scale *
	               UnitsCollection[(int)to].Scale + UnitsCollection[(int)to].Shift;
        }

        /// <summary>
        /// Widens the float to double, converts with the target unit's step and narrows back.
        /// </summary>
        public static float Convert(UnitType from, UnitType to, float value)
        {
            return System.Convert.ToSingle(Convert(from, to, value, null));
        }

        public static double TwipsToMM(double twips)
        {
            return Convert(UnitType.Twips, UnitType.Millimeter, twips);
        }

        /// <summary>
        /// The twips step of 1 means Convert already returns a whole number, so the int cast only
        /// drops ".0": 10 mm → 566.93 → 567.
        /// </summary>
        public static int MMToTwips(double millimeters)
        {
            return (int)Convert(UnitType.Millimeter, UnitType.Twips, millimeters);
        }

        /// <summary>
        /// Same as MMToTwips starting from inches: 0.5 inch → 720 twips.
        /// </summary>
        public static int InchToTwips(double inch)
        {
            return (int)Convert(UnitType.Inch, UnitType.Twips, inch);
        }

        /// <summary>
        /// Rounded to the inch step of 0.01: 1000 twips → 0.69.
        /// </summary>
        public static double TwipsToInch(int twips)
        {
            return Convert(UnitType.Twips, UnitType.Inch, (float)twips);
        }

        /// <summary>
        /// Treats values fewer than 14 twips apart as equal; 14 twips is about 0.0097 inch, just
        /// under a hundredth of an inch. A difference of 13 gives true, 14 gives false.
        /// </summary>
        public static bool EqualTwips(int val1, int val2)
        {
            return Math.Abs(val1 - val2) < 14;
        }

        /// <summary>
        /// Returns true whenever a number can be read, even when the unit text is unknown, in which
        /// case unit stays None. float.TryParse uses the current culture, so the decimal separator
        /// follows it. Example in a culture using '.': "12.5 cm" splits into "12.5" and "cm",
        /// giving 12.5 and the unit that lists "cm".
        /// </summary>
        public static bool Parse(string str, out float value, out UnitType unit)
        {
            value = 0;
            unit = UnitType.None;
            string number;
            string unitStr;
            if (SplitNumberAndUnit(str, out number, out unitStr))
            {
                float floatValue;
                if (float.TryParse(number, out floatValue))
                {
                    unit = ParseUnit(unitStr);
                    value = floatValue;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Double twin of the float overload, with the same splitting, culture and unit rules.
        /// </summary>
        public static bool Parse(string str, out double value, out UnitType unit)
        {
            value = 0;
            unit = UnitType.None;
            string number;
            string unitStr;
            if (SplitNumberAndUnit(str, out number, out unitStr))
            {
                double doubleValue;
                if (double.TryParse(number, out doubleValue))
                {
                    unit = ParseUnit(unitStr);
                    value = doubleValue;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Matching is case-insensitive via the current culture's ToLower. A bare double quote maps
        /// to Inch directly; otherwise the table is scanned in index order, checking both
        /// comma-separated abbreviation lists of each entry, so when several units share a form
        /// such as "pt" the lower index wins. Unknown text gives None.
        /// </summary>
        private static UnitType ParseUnit(string unit)
        {
            UnitType unitType = UnitType.None;

            unit = unit.ToLower();

            if (unit.Length == 0)
            {
                unitType = UnitType.None;
            }
            else
            {
                if (unit == "\"")
                {
                    unitType = UnitType.Inch;
                }
                else
                {

                    foreach (var u in UnitsCollection)
                    {
                        foreach (var str in u.Abbreviation.Split(','))
                        {
                            if (str.ToLower() == unit)
                            {
                                return u.Type;
                            }
                        }

                        foreach (var str in u.AbbreviationEnglish.Split(','))
                        {
                            if (str.ToLower() == unit)
                            {
                                return u.Type;
                            }
                        }
                    }

                    return unitType;

                }


            }
            return unitType;
        }

        /// <summary>
        /// Splits at the first letter, quote, percent sign, degree sign or whitespace: "12.5cm" →
        /// "12.5" and "cm". If the text starts with such a character, the unit is read as a prefix:
        /// "cm 12" → unit "cm", number "12". An exponent like "1e3" splits at the "e". Input must
        /// not be null since it is trimmed first; empty or whitespace-only input returns false.
        /// </summary>
        private static bool SplitNumberAndUnit(string input, out string number, out string unit)
        {
            input = input.Trim();

            string numberStr = string.Empty;
            string unitStr = string.Empty;

            int i;
            for (i = 0; i < input.Length; i++)
            {
                if (Char.IsLetter(input[i]) || input[i] == '\"' || input[i] == '%' || input[i] == '°' || Char.IsWhiteSpace(input[i]))
                {
                    numberStr = input.Substring(0, i);
                    unitStr = input.Substring(i, input.Length - i);
                    break;
                }
            }

            // i is still 0 when the first character is already a unit character or the input is
            // empty; this second scan then looks for where the number begins.
            if (i == 0)
            {
                for (; i < input.Length; i++)
                {
                    if (!Char.IsLetter(input[i]) && input[i] != '\"' && input[i] != '%' && input[i] != '°' && !Char.IsWhiteSpace(input[i]))
                    {
                        unitStr = input.Substring(0, i);
                        numberStr = input.Substring(i, input.Length - i);
                        break;
                    }
                }
            }

            // i reaches the end when no split point was found, including text made only of unit
            // characters; the whole text is then taken as the number, which the caller's TryParse
            // rejects unless it is numeric.
            if (i == input.Length)
            {
                numberStr = input;
            }

            number = numberStr.Trim();
            unit = unitStr.Trim();

            return number.Length > 0;
        }

        /// <summary>
        /// Float wrapper that computes in double and narrows the result.
        /// </summary>
        private static float ApplyRounding(float input, RoundingMode roundMode = RoundingMode.None, float roundPrecisionDecimals = 0.01f)
        {
            return (float)ApplyRounding((double)input, roundMode, roundPrecisionDecimals);
        }

        /// <summary>
        /// Floor and Ceiling snap to multiples of the step: 2.37 with step 0.1 → 23.7 → 23 or 24 →
        /// 2.3 or 2.4, up to double representation error. RoundToNearest uses only a count of
        /// decimal places, so a step of 0.25 acts as one decimal.
        /// </summary>
        private static double ApplyRounding(double input, RoundingMode roundMode = RoundingMode.None, float roundPrecisionDecimals = 0.01f)
        {
            switch (roundMode)
            {
                case RoundingMode.RoundToNearest:
                        // Round to a double precision number with N decimal places

                        // round by ? decimal places
                        int decimals = 0;
                        // Counts how many times the step must be multiplied by 10 to reach about
                        // 1: 0.01 → 0.1 → 1 gives 2 decimals. The 0.999 bound absorbs float error,
                        // since repeated float multiplication can land just below 1.
                        while (roundPrecisionDecimals < 0.999)
                        {
                            roundPrecisionDecimals *= 10;
                            decimals++;
                        }

                        // Math.Round uses banker's rounding by default, so 0.125 at 2 decimals
                        // gives 0.12.
                        input = Math.Round(input, decimals);

                        break;
                    case RoundingMode.Floor:
                        input /= roundPrecisionDecimals;
                        input = Math.Floor(input);
                        input *= roundPrecisionDecimals;
                        break;
                    case RoundingMode.Ceiling:
                        input /= roundPrecisionDecimals;
                        input = Math.Ceiling(input);
                        input *= roundPrecisionDecimals;
                        break;
                    // None, and any mode not listed, returns the input unchanged.
                    case RoundingMode.None:
                    default:
                    break;
            }

            return input;
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Prefers the stored UnitType; only when it is absent is the stored name mapped to a type,
        /// with an empty or unknown name giving None. MeasureUnitChanged fires only when the cached
        /// value changes, which includes the first load from null.
        /// </summary>
        private static void InitUserUnit()
        {
	        var settings = SettingsRepository.Read<IMeasureUnitsSettings>();
            
            //Check if there is a measure unit in the memory
            if (settings.UnitType != null)
            {
                UnitType currentUnitType = (UnitType)settings.UnitType;
                
                if (_currentUserMeasureUnit == null || _currentUserMeasureUnit != currentUnitType)
                {
                    _currentUserMeasureUnit = currentUnitType;
                    NotifyMeasureUnitChanged();
                }

                return;
            }

            var type = GetUnitType(settings.UnitName);

            if (_currentUserMeasureUnit == null || _currentUserMeasureUnit != type)
            {
                _currentUserMeasureUnit = type;
                NotifyMeasureUnitChanged();
            }
        }

        /// <summary>
        /// Exact, case-sensitive match on the unit's full name; entries without an abbreviation are
        /// skipped, and the first match in index order wins.
        /// </summary>
        private static UnitType GetUnitType(string unitName)
        {
            UnitType type = UnitType.None;

            if (!string.IsNullOrEmpty(unitName))
            {
                foreach (Unit unit in UnitsCollection)
                {
                    if (unit.Name == unitName && !string.IsNullOrEmpty(unit.Abbreviation))
                    {
                        type = unit.Type;
                        break;
                    }
                }
            }

            return type;
        }

		/// <summary>
		/// Subscribes once, passing the SynchronizationContext of the thread making the first call,
		/// which is null on threads without one; later calls from other threads leave it unchanged.
		/// </summary>
		private static void InitUserUnit_PropertyChanged()
		{
			if (_userUnit_PropertyChangedInitialized == false)
			{
				SettingsRepository.SubscribeForNotifications<IMeasureUnitsSettings>(
					MeasureUniteSettingsPropertiesChanged,
					SynchronizationContext.Current);

				_userUnit_PropertyChangedInitialized = true;
			}
		}

		/// <summary>
		/// Ignores changes to other settings properties. After reloading, it raises
		/// StaticPropertyChanged with a null sender, the pattern WPF uses to refresh bindings to
		/// static properties, so bindings to SelectedUserUnit update.
		/// </summary>
		private static void MeasureUniteSettingsPropertiesChanged(IEnumerable<string> properties)
		{
			if (properties.Any(p => p == nameof(IMeasureUnitsSettings.UnitName) ||
					p == nameof(IMeasureUnitsSettings.UnitType)))
			{
				//Update if Unit had changed
				InitUserUnit();

				StaticPropertyChanged?.Invoke(null, new PropertyChangedEventArgs(nameof(SelectedUserUnit)));
			}
		}

		/// <summary>
		/// Both sender and event args are null, so handlers must not read either.
		/// </summary>
		private static void NotifyMeasureUnitChanged()
        {
            MeasureUnitChanged?.Invoke(null, null);
        }

        #endregion
    }
}
