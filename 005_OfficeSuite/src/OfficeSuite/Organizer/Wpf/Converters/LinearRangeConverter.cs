using System;
using System.Globalization;
using System.Windows.Data;

namespace OfficeSuite.Organizer.Wpf.Converters
{
	/// <summary>
	/// Converter that linearly transforms a range by another.
	/// </summary>
	public class LinearRangeConverter : IValueConverter
	{
		/// <summary>
		/// Minimum Input value.
		/// </summary>
		public double MinInput { get; set; }

		/// <summary>
		/// Maximum Input value.
		/// </summary>
		public double MaxInput { get; set; }

		/// <summary>
		/// Minimum Output value.
		/// </summary>
		public double MinOutput { get; set; }

		/// <summary>
		/// Maximum Output value.
		/// </summary>
		public double MaxOutput { get; set; }

		public LinearRangeConverter()
		{
			this.MaxInput = 1.0;
			this.MaxOutput = 1.0;
		}

		public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			double input = System.Convert.ToDouble(value);

			// Maps input from the input range onto the output range, e.g. input 0..10 onto output
			// 0..100 turns 2.5 into 25.
			double output = this.MinOutput + ((input - this.MinInput) * (this.MaxOutput - this.MinOutput) / (this.MaxInput - this.MinInput));

			return output;
		}

		public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			double output = System.Convert.ToDouble(value);

			// Inverse of Convert; equal output bounds likewise produce infinity or NaN.
			double input = this.MinInput + ((output - this.MinOutput) * (this.MaxInput - this.MinInput) / (this.MaxOutput - this.MinOutput));

			return input;
		}
	}
}
