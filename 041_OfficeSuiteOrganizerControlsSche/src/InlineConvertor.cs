/*
 * Lets a lambda act as a WPF binding converter, returning a default when the input has the wrong
 * type.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace OfficeSuite.Organizer.Controls.ScheduleView
{
	internal class InlineConvertor<TValue, TResult> : IValueConverter
	{
		private readonly Func<TValue, TResult> selector;
		private readonly TResult defaultResult;

		public InlineConvertor(Func<TValue, TResult> selector, TResult defaultResult = default)
		{
			this.selector = selector;
			this.defaultResult = defaultResult;
		}

		/// <summary>
		/// A value that is not a TValue, including null, yields defaultResult without calling the
		/// selector.
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			TResult result = defaultResult;

			if (value is TValue concreteValue)
			{
				result = selector(concreteValue);
			}

			return result;
		}

		/// <summary>
		/// Returning Binding.DoNothing means a two-way binding never writes a value back through
		/// this converter.
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return Binding.DoNothing;
		}
	}

	/// <summary>
	/// Same as the one-argument form, but the converter parameter is passed to the selector as
	/// well.
	/// </summary>
	internal class InlineConvertor<TValue, TParam, TResult> : IValueConverter
	{
		private readonly Func<TValue, TParam, TResult> selector;
		private readonly TResult defaultResult;

		public InlineConvertor(Func<TValue, TParam, TResult> selector, TResult defaultResult = default)
		{
			this.selector = selector;
			this.defaultResult = defaultResult;
		}

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			TResult result = defaultResult;

			if (value is TValue concreteValue)
			{
				// The selector runs only if both the value and the converter parameter have the
				// expected types; otherwise defaultResult is returned.
				if (parameter is TParam secondaryConcreteValue)
				{
					result = selector(concreteValue, secondaryConcreteValue);
				}
			}

			return result;
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			return Binding.DoNothing;
		}
	}
}
