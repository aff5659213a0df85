/*
 * Bindable list item that holds a display text, a format pattern string and a brush. It raises
 * PropertyChanged for each of these three only when the assigned value differs from the stored
 * one.
 */
using System.ComponentModel;
using System.Windows.Media;

namespace Spreadsheet.Dialogs
{
	public class NegativeVariantListBoxItem : INotifyPropertyChanged
	{
		string text;
		string pattern;
		SolidColorBrush color;

		public string Text
		{
			get { return text; }
			set
			{
				if (value != text)
				{
					text = value;
					OnPropertyChange("Text");
				}
			}
		}

		public string Pattern
		{
			get { return pattern; }
			set
			{
				if (value != pattern)
				{
					pattern = value;
					OnPropertyChange("Pattern");
				}
			}
		}

		public SolidColorBrush Color
		{
			get { return color; }
			set
			{
				// Brushes are compared by reference here, so assigning an equal but distinct brush
				// still raises a change.
				if (value != color)
				{
					color = value;
					OnPropertyChange("Color");
				}
			}
		}

		public string AutomationId { get; set; }

		private void OnPropertyChange(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
	}
}
