using System;
using System.Globalization;
using System.Windows.Data;

namespace PDFApp
{
	/// <summary>
	/// Maps a value linearly from the input range onto the output range; ConvertBack is the inverse
	/// mapping.
	/// </summary>
	class LinearRangeConverter : IValueConverter
	{
		/// <summary>
		/// Gets or sets the lower value of the input range.
		/// </summary>
		public Double MinInput
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the upper value of the input range.
		/// </summary>
		public Double MaxInput
		{
			get;
			set;
		}
		/// <summary>
		/// Gets or sets the lower value of the output range.
		/// </summary>
		public Double MinOutput
		{
			get;
			set;
		}

		/// <summary>
		/// Gets or sets the upper value of the output range.
		/// </summary>
		public Double MaxOutput
		{
			get;
			set;
		}

		/// <summary>
		/// Defaults map 0..1 onto 0..1. When MaxInput equals MinInput (or MaxOutput equals
		/// MinOutput for ConvertBack), the division gives infinity or NaN.
		/// </summary>
		public LinearRangeConverter()
		{
			MaxInput = 1.0;
			MaxOutput = 1.0;
		}

		/// <summary>
		/// Converts a value. 
		/// </summary>
		/// <param name="value">The value that is produced by the binding target.</param>
		/// <param name="targetType">The type to convert to.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
		public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			Double val = System.Convert.ToDouble(value);
			// Example: with input 0..10 and output 100..200, a value of 5 gives 150.
			return MinOutput + (val - MinInput) * (MaxOutput - MinOutput) / (MaxInput - MinInput);
		}

		/// <summary>
		/// Converts a value. 
		/// </summary>
		/// <param name="value">The value that is produced by the binding target.</param>
		/// <param name="targetType">The type to convert to.</param>
		/// <param name="parameter">The converter parameter to use.</param>
		/// <param name="culture">The culture to use in the converter.</param>
		/// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
		public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			Double val = System.Convert.ToDouble(value);
			return MinInput + (val - MinOutput) * (MaxInput - MinInput) / (MaxOutput - MinOutput);
		}
	}
}
