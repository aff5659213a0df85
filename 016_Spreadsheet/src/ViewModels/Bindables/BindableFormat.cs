/*
 * Wraps a Format value so WPF bindings see its six parts as properties that raise change
 * notifications. Each setter writes through to the held Format and notifies only when the new
 * value differs from the current one. Set replaces the whole Format at once: it compares each part
 * against the incoming value before swapping, then raises one notification per part that changed,
 * so listeners read the new values.
 */
using ExcelLibInterop;
using Spreadsheet.Utils;
using Spreadsheet.ViewModels.Interfaces;
using System.ComponentModel;

namespace Spreadsheet.ViewModels.Bindables
{
	public class BindableFormat : IFormat, INotifyPropertyChanged
	{
		/// <summary>
		/// Holds the current values; it starts as a fresh Format and is replaced, not copied into,
		/// by Set.
		/// </summary>
		private Format data = new Format();
		public event PropertyChangedEventHandler PropertyChanged;

		public Alignment Alignment
		{
			get { return data.Alignment; }
			set
			{
				if (data.Alignment != value)
				{
					data.Alignment = value;
					OnPropertyChanged("Alignment");
				}
			}
		}
		public Borders Borders
		{
			get { return data.Borders; }
			set
			{
				if (data.Borders != value)
				{
					data.Borders = value;
					OnPropertyChanged("Borders");
				}
			}
		}
		public Font Font
		{
			get { return data.Font; }
			set
			{
				if (data.Font != value)
				{
					data.Font = value;
					OnPropertyChanged("Font");
				}
			}
		}
		public Pattern Pattern
		{
			get { return data.Pattern; }
			set
			{
				if (data.Pattern != value)
				{
					data.Pattern = value;
					OnPropertyChanged("Pattern");
				}
			}
		}
		public Protection Protection
		{
			get { return data.Protection; }
			set
			{
				if (data.Protection != value)
				{
					data.Protection = value;
					OnPropertyChanged("Protection");
				}
			}
		}
		public NumberFormat NumberFormat
		{
			get { return data.NumberFormat; }
			set
			{
				if (data.NumberFormat != value)
				{
					data.NumberFormat = value;
					OnPropertyChanged("NumberFormat");
				}
			}
		}

		public void Set(Format data)
		{
			if (this.data != data)
			{
				// The comparisons must run before the assignment below, since afterwards this.data
				// and data are the same object and no part would register as changed.
				PropertyChangeTracker tracker = new PropertyChangeTracker();
				tracker.Track("Alignment", this.data.Alignment != data.Alignment);
				tracker.Track("Borders", this.data.Borders != data.Borders);
				tracker.Track("Font", this.data.Font != data.Font);
				tracker.Track("Pattern", this.data.Pattern != data.Pattern);
				tracker.Track("Protection", this.data.Protection != data.Protection);
				tracker.Track("NumberFormat", this.data.NumberFormat != data.NumberFormat);
				this.data = data;

				foreach (var updatedProperty in tracker.updatedProperties)
				{
					OnPropertyChanged(updatedProperty);
				}
			}
		}

		protected void OnPropertyChanged(string name)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(name));
			}
		}
	}
}
