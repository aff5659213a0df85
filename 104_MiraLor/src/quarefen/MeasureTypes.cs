/*
 * Defines value types for lengths in twips, fractional twips, points, EMUs, inches and pixels, and
 * converts among all of them except pixels. Every convertTo overload passes its argument by
 * reference to the matching MeasureTypesPINVOKE method and wraps the raw int, float, long or
 * double it returns in the target struct. Each struct holds one marshalled field behind a mutable
 * Value property, with arithmetic, ordering and a tolerance check on that raw number. The explicit
 * casts on the structs call back into these static methods, so a cast and the matching convertTo
 * call give the same result.
 */
namespace quarefen
{
	using System;
	using System.Diagnostics;
	using System.Runtime.InteropServices;

	/////////////////////////////////////////////////////////////////////////
	// un optimized conversions, but ok for few conversions 

	public class MeasureTypes
	{
		/// <summary>
		/// The argument is a local copy, so passing it by ref lets the callee read it in place
		/// without touching the caller's variable; the returned int becomes the Twips value as is.
		/// </summary>
		public static Twips convertToTwips (Points a)
		{
			// The __SWIG_n suffix selects the overload by source type; each target type numbers
			// its own overloads from 0, so the same suffix means a different source type under
			// each convertTo name.
			int ret = MeasureTypesPINVOKE.convertToTwips__SWIG_0(ref a);
			return new Twips(ret);
		}

		public static Twips convertToTwips (EMUs a)
		{
			int ret = MeasureTypesPINVOKE.convertToTwips__SWIG_1(ref a);
			return new Twips(ret);
		}

		public static Twips convertToTwips (TwipsF a)
		{
			int ret = MeasureTypesPINVOKE.convertToTwips__SWIG_2(ref a);
			return new Twips(ret);
		}

		public static Twips convertToTwips (Inches a)
		{
			int ret = MeasureTypesPINVOKE.convertToTwips__SWIG_3(ref a);
			return new Twips(ret);
		}

		/// <summary>
		/// Points carry a float, so the float result keeps any fraction a Twips input converts to.
		/// </summary>
		public static Points convertToPoints (Twips a)
		{
			float ret = MeasureTypesPINVOKE.convertToPoints__SWIG_0(ref a);
			return new Points(ret);
		}

		public static Points convertToPoints (EMUs a)
		{
			float ret = MeasureTypesPINVOKE.convertToPoints__SWIG_1(ref a);
			return new Points(ret);
		}

		public static Points convertToPoints (TwipsF a)
		{
			float ret = MeasureTypesPINVOKE.convertToPoints__SWIG_2(ref a);
			return new Points(ret);
		}

		public static Points convertToPoints (Inches a)
		{
			float ret = MeasureTypesPINVOKE.convertToPoints__SWIG_3(ref a);
			return new Points(ret);
		}

		/// <summary>
		/// EMUs wrap a long, so the result is stored at 64-bit width.
		/// </summary>
		public static EMUs convertToEMUs (Twips a)
		{
			long ret = MeasureTypesPINVOKE.convertToEMUs__SWIG_0(ref a);
			return new EMUs(ret);
		}

		public static EMUs convertToEMUs (Points a)
		{
			long ret = MeasureTypesPINVOKE.convertToEMUs__SWIG_1(ref a);
			return new EMUs(ret);
		}

		public static EMUs convertToEMUs (TwipsF a)
		{
			long ret = MeasureTypesPINVOKE.convertToEMUs__SWIG_2(ref a);
			return new EMUs(ret);
		}

		public static EMUs convertToEMUs (Inches a)
		{
			long ret = MeasureTypesPINVOKE.convertToEMUs__SWIG_3(ref a);
			return new EMUs(ret);
		}

		/// <summary>
		/// TwipsF is the float counterpart of Twips, used where a fraction of a twip has to
		/// survive; this overload and the next three wrap the float result unchanged.
		/// </summary>
		public static TwipsF convertToTwipsF (Twips a)
		{
			float ret = MeasureTypesPINVOKE.convertToTwipsF__SWIG_0(ref a);
			return new TwipsF(ret);
		}

		public static TwipsF convertToTwipsF (Points a)
		{
			float ret = MeasureTypesPINVOKE.convertToTwipsF__SWIG_1(ref a);
			return new TwipsF(ret);
		}

		public static TwipsF convertToTwipsF (EMUs a)
		{
			float ret = MeasureTypesPINVOKE.convertToTwipsF__SWIG_2(ref a);
			return new TwipsF(ret);
		}

		public static TwipsF convertToTwipsF (Inches a)
		{
			float ret = MeasureTypesPINVOKE.convertToTwipsF__SWIG_3(ref a);
			return new TwipsF(ret);
		}

		/// <summary>
		/// Inches use double, the widest of the carrier types; each of the four overloads wraps its
		/// double result as returned.
		/// </summary>
		public static Inches convertToInches (Twips a)
		{
			double ret = MeasureTypesPINVOKE.convertToInches__SWIG_0(ref a);
			return new Inches(ret);
		}

		public static Inches convertToInches (TwipsF a)
		{
			double ret = MeasureTypesPINVOKE.convertToInches__SWIG_1(ref a);
			return new Inches(ret);
		}

		public static Inches convertToInches (Points a)
		{
			double ret = MeasureTypesPINVOKE.convertToInches__SWIG_2(ref a);
			return new Inches(ret);
		}

		public static Inches convertToInches (EMUs a)
		{
			double ret = MeasureTypesPINVOKE.convertToInches__SWIG_3(ref a);
			return new Inches(ret);
		}

		//////////////////////////////////////////////

		[DebuggerDisplay("{Value}tw")]
		public struct Twips
		{
			/// <summary>
			/// MarshalAs fixes the field as a 4-byte signed integer whenever the struct is
			/// marshalled, such as when convertToPoints passes it by ref; changing the field type
			/// without this attribute would alter that layout.
			/// </summary>
			[MarshalAs(UnmanagedType.I4)]
			int _value;

			public Twips (int value)
			{
				this._value = value;
			}

			/// <summary>
			/// Because the struct is a value type, setting Value on a copy (for example one read
			/// from a property or an array element fetched into a local) leaves the original
			/// unchanged.
			/// </summary>
			public int Value
			{
				get { return _value; }
				set { _value = value; }
			}

			/// <summary>
			/// Unary plus returns the operand itself, so +t and t hold the same Value.
			/// </summary>
			public static Twips operator + (Twips a)
			{
				return a;
			}

			public static Twips operator - (Twips a)
			{
				return new Twips(-a.Value);
			}

			public static Twips operator + (Twips a, Twips b)
			{
				return new Twips(a.Value + b.Value);
			}

			public static Twips operator - (Twips a, Twips b)
			{
				return new Twips(a.Value - b.Value);
			}

			/// <summary>
			/// Multiplication works on raw numbers and keeps the unit: Twips(2) * Twips(3) is
			/// Twips(6), not an area; int overflow wraps unless the code runs in a checked context.
			/// </summary>
			public static Twips operator * (Twips a, Twips b)
			{
				return new Twips(a.Value * b.Value);
			}

			/// <summary>
			/// Integer division truncates toward zero: Twips(7) / Twips(2) is Twips(3) and
			/// Twips(-7) / Twips(2) is Twips(-3); a zero divisor throws DivideByZeroException.
			/// </summary>
			public static Twips operator / (Twips a, Twips b)
			{
				return new Twips(a.Value / b.Value);
			}

			/// <summary>
			/// The struct defines ordering but no == or != operator, so equality has to be tested
			/// through Value, through Equals or with AlmostEqual.
			/// </summary>
			public static bool operator < (Twips a, Twips b)
			{
				return (a.Value < b.Value);
			}

			public static bool operator <= (Twips a, Twips b)
			{
				return (a.Value <= b.Value);
			}

			public static bool operator > (Twips a, Twips b)
			{
				return (a.Value > b.Value);
			}

			public static bool operator >= (Twips a, Twips b)
			{
				return (a.Value >= b.Value);
			}

			/// <summary>
			/// The bound is inclusive: 100 and 103 with maxDiff 3 give true, and a negative maxDiff
			/// always gives false; Math.Abs throws OverflowException when the difference wraps to
			/// int.MinValue.
			/// </summary>
			public static bool AlmostEqual (Twips a, Twips b, int maxDiff)
			{
				return Math.Abs(a.Value - b.Value) <= maxDiff;
			}

			/// <summary>
			/// The cast is explicit, so a Twips never turns into a bare int without the caller
			/// writing it out.
			/// </summary>
			public static explicit operator int (Twips a)
			{
				return a.Value;
			}

			/// <summary>
			/// A nested struct can call the enclosing class's static methods without qualification,
			/// so each of these casts is a one-line forward to the matching convertTo overload.
			/// </summary>
			public static explicit operator Points (Twips a)
			{
				return convertToPoints(a);
			}

			public static explicit operator EMUs (Twips a)
			{
				return convertToEMUs(a);
			}

			public static explicit operator TwipsF (Twips a)
			{
				return convertToTwipsF(a);
			}

			public static explicit operator Inches (Twips a)
			{
				return convertToInches(a);
			}
		};

		////////////////////////// Pixels

		[DebuggerDisplay("{Value}px")]
		public struct Pixels
		{
			/// <summary>
			/// Pixels use the same 4-byte float layout as Points and TwipsF, but no convertTo
			/// overload takes or returns Pixels.
			/// </summary>
			[MarshalAs(UnmanagedType.R4)]
			float _value;

			public Pixels (float value)
			{
				this._value = value;
			}

			public float Value
			{
				get { return _value; }
				set { _value = value; }
			}

			public static Pixels operator + (Pixels a)
			{
				return a;
			}

			public static Pixels operator - (Pixels a)
			{
				return new Pixels(-a.Value);
			}

			public static Pixels operator + (Pixels a, Pixels b)
			{
				return new Pixels(a.Value + b.Value);
			}

			public static Pixels operator - (Pixels a, Pixels b)
			{
				return new Pixels(a.Value - b.Value);
			}

			public static Pixels operator * (Pixels a, Pixels b)
			{
				return new Pixels(a.Value * b.Value);
			}

			public static Pixels operator / (Pixels a, Pixels b)
			{
				// Float division by zero throws nothing; it gives positive or negative infinity,
				// or NaN for 0 / 0, and that value is stored as is.
				return new Pixels(a.Value / b.Value);
			}

			public static bool operator < (Pixels a, Pixels b)
			{
				// With a NaN operand all four comparisons return false, so neither a < b nor a >=
				// b holds.
				return (a.Value < b.Value);
			}

			public static bool operator <= (Pixels a, Pixels b)
			{
				return (a.Value <= b.Value);
			}

			public static bool operator > (Pixels a, Pixels b)
			{
				return (a.Value > b.Value);
			}

			public static bool operator >= (Pixels a, Pixels b)
			{
				return (a.Value >= b.Value);
			}

			/// <summary>
			/// A NaN on either side makes the difference NaN, and the comparison with maxDiff is
			/// then false.
			/// </summary>
			public static bool AlmostEqual (Pixels a, Pixels b, float maxDiff)
			{
				return Math.Abs(a.Value - b.Value) <= maxDiff;
			}

			/// <summary>
			/// The only conversion Pixels offer is to a raw float; reaching any other unit needs a
			/// new Points or similar struct built from that number.
			/// </summary>
			public static explicit operator float (Pixels a)
			{
				return a.Value;
			}
		};


		////////////////////////// Points

		[DebuggerDisplay("{Value}pt")]
		public struct Points
		{
			/// <summary>
			/// The float field keeps fractional points; the float-to-int step lies inside
			/// convertToTwips, so the rounding rule for a value such as 10.5pt comes from that
			/// call.
			/// </summary>
			[MarshalAs(UnmanagedType.R4)]
			float _value;

			public Points (float value)
			{
				this._value = value;
			}

			public float Value
			{
				get { return _value; }
				set { _value = value; }
			}

			public static Points operator + (Points a)
			{
				return a;
			}

			public static Points operator - (Points a)
			{
				return new Points(-a.Value);
			}

			public static Points operator + (Points a, Points b)
			{
				return new Points(a.Value + b.Value);
			}

			public static Points operator - (Points a, Points b)
			{
				return new Points(a.Value - b.Value);
			}

			public static Points operator * (Points a, Points b)
			{
				return new Points(a.Value * b.Value);
			}

			public static Points operator / (Points a, Points b)
			{
				// Division of two Points gives a Points holding their ratio: Points(12) /
				// Points(4) is Points(3).
				return new Points(a.Value / b.Value);
			}

			public static bool operator < (Points a, Points b)
			{
				return (a.Value < b.Value);
			}

			public static bool operator <= (Points a, Points b)
			{
				return (a.Value <= b.Value);
			}

			public static bool operator > (Points a, Points b)
			{
				return (a.Value > b.Value);
			}

			public static bool operator >= (Points a, Points b)
			{
				return (a.Value >= b.Value);
			}

			/// <summary>
			/// Float rounding means sums that look equal can differ slightly, so a small positive
			/// maxDiff is used instead of exact equality.
			/// </summary>
			public static bool AlmostEqual (Points a, Points b, float maxDiff)
			{
				return Math.Abs(a.Value - b.Value) <= maxDiff;
			}

			public static explicit operator float (Points a)
			{
				return a.Value;
			}

			/// <summary>
			/// Going to Twips ends in an int and can lose a fraction, while the cast to TwipsF
			/// below keeps it as a float.
			/// </summary>
			public static explicit operator Twips (Points a)
			{
				return convertToTwips(a);
			}

			public static explicit operator EMUs (Points a)
			{
				return convertToEMUs(a);
			}

			public static explicit operator TwipsF (Points a)
			{
				return convertToTwipsF(a);
			}

			public static explicit operator Inches (Points a)
			{
				return convertToInches(a);
			}
		};
	
		//////////////////////////////////////////////

		[DebuggerDisplay("{Value}emu")]
		public struct EMUs
		{
			/// <summary>
			/// The 8-byte integer layout lets EMU counts exceed the int range that Twips are
			/// limited to.
			/// </summary>
			[MarshalAs(UnmanagedType.I8)]
			long _value;
			
			public EMUs (long value)
			{
				this._value = value;
			}
			
			public long Value
			{
				get { return _value; }
				set { _value = value; }
			}
			
			public static EMUs operator + (EMUs a)
			{
				return a;
			}
			
			public static EMUs operator -(EMUs a)
			{
				return new EMUs(-a.Value);
			}
			
			public static EMUs operator + (EMUs a, EMUs b)
			{
				return new EMUs(a.Value + b.Value);
			}
			
			public static EMUs operator - (EMUs a, EMUs b)
			{
				return new EMUs(a.Value - b.Value);
			}
			
			/// <summary>
			/// Long multiplication wraps silently when the product passes long.MaxValue, unless the
			/// code runs in a checked context.
			/// </summary>
			public static EMUs operator * (EMUs a, EMUs b)
			{
				return new EMUs(a.Value * b.Value);
			}
			
			/// <summary>
			/// Long division truncates toward zero like the Twips version: EMUs(10) / EMUs(4) is
			/// EMUs(2); a zero divisor throws.
			/// </summary>
			public static EMUs operator / (EMUs a, EMUs b)
			{
				return new EMUs(a.Value / b.Value);
			}
			
			public static bool operator < (EMUs a, EMUs b)
			{
				return (a.Value < b.Value);
			}
			
			public static bool operator <= (EMUs a, EMUs b)
			{
				return (a.Value <= b.Value);
			}
			
			public static bool operator > (EMUs a, EMUs b)
			{
				return (a.Value > b.Value);
			}
			
			public static bool operator >= (EMUs a, EMUs b)
			{
				return (a.Value >= b.Value);
			}
			
			/// <summary>
			/// The subtraction is done in long, so Math.Abs throws OverflowException only when the
			/// difference wraps to long.MinValue.
			/// </summary>
			public static bool AlmostEqual(EMUs a, EMUs b, long maxDiff)
			{
				return Math.Abs(a.Value - b.Value) <= maxDiff;
			}
			
			public static explicit operator long(EMUs a)
			{
				return a.Value;
			}
			
			/// <summary>
			/// Each EMU cast forwards to the overload taking EMUs, which passes the long value by
			/// ref.
			/// </summary>
			public static explicit operator Points(EMUs a)
			{
				return convertToPoints(a);
			}
			
			public static explicit operator Twips(EMUs a)
			{
				return convertToTwips(a);
			}
			
			public static explicit operator TwipsF(EMUs a)
			{
				return convertToTwipsF(a);
			}
			
			public static explicit operator Inches(EMUs a)
			{
				return convertToInches(a);
			}
		};

		////////////////////////// TwipsF

		[DebuggerDisplay("{Value}twF")]
		public struct TwipsF
		{
			/// <summary>
			/// The float field sits at the same width as Points, so both kinds of values carry
			/// float precision when passed to the conversion methods.
			/// </summary>
			[MarshalAs(UnmanagedType.R4)]
			float _value;

			public TwipsF (float value)
			{
				this._value = value;
			}

			public float Value
			{
				get { return _value; }
				set { _value = value; }
			}

			public static TwipsF operator + (TwipsF a)
			{
				return a;
			}

			public static TwipsF operator - (TwipsF a)
			{
				return new TwipsF(-a.Value);
			}

			public static TwipsF operator + (TwipsF a, TwipsF b)
			{
				return new TwipsF(a.Value + b.Value);
			}

			public static TwipsF operator - (TwipsF a, TwipsF b)
			{
				return new TwipsF(a.Value - b.Value);
			}

			public static TwipsF operator * (TwipsF a, TwipsF b)
			{
				return new TwipsF(a.Value * b.Value);
			}

			/// <summary>
			/// Float division by zero gives infinity or NaN, not an exception, unlike Twips and
			/// EMUs.
			/// </summary>
			public static TwipsF operator / (TwipsF a, TwipsF b)
			{
				return new TwipsF(a.Value / b.Value);
			}

			public static bool operator < (TwipsF a, TwipsF b)
			{
				return (a.Value < b.Value);
			}

			public static bool operator <= (TwipsF a, TwipsF b)
			{
				return (a.Value <= b.Value);
			}

			public static bool operator > (TwipsF a, TwipsF b)
			{
				return (a.Value > b.Value);
			}

			public static bool operator >= (TwipsF a, TwipsF b)
			{
				return (a.Value >= b.Value);
			}

			/// <summary>
			/// The tolerance is a float in twips, so a check with maxDiff 0.5 accepts values up to
			/// half a twip apart, ends included.
			/// </summary>
			public static bool AlmostEqual (TwipsF a, TwipsF b, float maxDiff)
			{
				return Math.Abs(a.Value - b.Value) <= maxDiff;
			}

			public static explicit operator float (TwipsF a)
			{
				return a.Value;
			}

			public static explicit operator EMUs (TwipsF a)
			{
				return convertToEMUs(a);
			}

			public static explicit operator Twips (TwipsF a)
			{
				// This cast to whole Twips is the one TwipsF conversion whose result holds no
				// fraction.
				return convertToTwips(a);
			}

			public static explicit operator Points (TwipsF a)
			{
				return convertToPoints(a);
			}

			public static explicit operator Inches (TwipsF a)
			{
				return convertToInches(a);
			}
		};

		////////////////////////// Inches

		[DebuggerDisplay("{Value}\"")]
		public struct Inches
		{
			/// <summary>
			/// The 8-byte double field is marshalled as R8, the only double-width field among the
			/// six structs.
			/// </summary>
			[MarshalAs(UnmanagedType.R8)]
			double _value;

			public Inches (double value)
			{
				this._value = value;
			}

			public double Value
			{
				get { return _value; }
				set { _value = value; }
			}

			public static Inches operator + (Inches a)
			{
				return a;
			}

			public static Inches operator - (Inches a)
			{
				return new Inches(-a.Value);
			}

			public static Inches operator + (Inches a, Inches b)
			{
				return new Inches(a.Value + b.Value);
			}

			public static Inches operator - (Inches a, Inches b)
			{
				return new Inches(a.Value - b.Value);
			}

			public static Inches operator * (Inches a, Inches b)
			{
				return new Inches(a.Value * b.Value);
			}

			public static Inches operator / (Inches a, Inches b)
			{
				// Double division by zero gives infinity or NaN, as with Points, Pixels and
				// TwipsF.
				return new Inches(a.Value / b.Value);
			}

			public static bool operator < (Inches a, Inches b)
			{
				return (a.Value < b.Value);
			}

			public static bool operator <= (Inches a, Inches b)
			{
				return (a.Value <= b.Value);
			}

			public static bool operator > (Inches a, Inches b)
			{
				return (a.Value > b.Value);
			}

			public static bool operator >= (Inches a, Inches b)
			{
				return (a.Value >= b.Value);
			}

			/// <summary>
			/// The tolerance is a double in inches, so 1.0 and 1.0005 with maxDiff 0.001 count as
			/// equal.
			/// </summary>
			public static bool AlmostEqual (Inches a, Inches b, double maxDiff)
			{
				return Math.Abs(a.Value - b.Value) <= maxDiff;
			}

			public static explicit operator double (Inches a)
			{
				return a.Value;
			}

			public static explicit operator EMUs (Inches a)
			{
				return convertToEMUs(a);
			}

			public static explicit operator TwipsF (Inches a)
			{
				return convertToTwipsF(a);
			}

			public static explicit operator Points (Inches a)
			{
				return convertToPoints(a);
			}

			/// <summary>
			/// The result narrows from double to int through convertToTwips, so inch fractions
			/// below one twip may not survive.
			/// </summary>
			public static explicit operator Twips (Inches a)
			{
				return convertToTwips(a);
			}
		};
	}
}
