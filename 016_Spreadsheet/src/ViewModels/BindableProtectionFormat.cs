using ExcelLibInterop;
using Spreadsheet.Utils;
using System.ComponentModel;

namespace Spreadsheet.ViewModels;

/// <summary>
/// Exposes nullable protection flags as plain bools for binding. An unset flag reads as false.
/// </summary>
public class BindableProtectionFormat : IProtectionFormat, INotifyPropertyChanged
{
	private Protection data;

	public bool FormulaHidden
	{
		get
		{
			return data.FormulaHidden ?? false;
		}
		set
		{
			bool? formulaHidden = data.FormulaHidden;
			bool? flag = value;
			// Writes and notifies when the value differs, and also when the flag is unset, so
			// assigning false to an unset flag still stores it.
			if (formulaHidden.GetValueOrDefault() != flag.GetValueOrDefault() || !formulaHidden.HasValue)
			{
				data.FormulaHidden = value;
				OnInternalDataChanged();
				OnPropertyChanged("FormulaHidden");
			}
		}
	}

	public bool Locked
	{
		get
		{
			return data.Locked ?? false;
		}
		set
		{
			bool? locked = data.Locked;
			bool? flag = value;
			if (locked.GetValueOrDefault() != flag.GetValueOrDefault() || !locked.HasValue)
			{
				data.Locked = value;
				OnInternalDataChanged();
				OnPropertyChanged("Locked");
			}
		}
	}

	protected Protection Data
	{
		get
		{
			return data;
		}
		set
		{
			// Assigning the same value again skips Set and raises nothing.
			if (Data != value)
			{
				Set(value);
			}
		}
	}

	public event PropertyChangedEventHandler PropertyChanged;

	/// <summary>
	/// The first assignment raises nothing. Later ones compare before replacing data, because the
	/// getters read the old object.
	/// </summary>
	protected void Set(Protection data)
	{
		if (this.data != null)
		{
			PropertyChangeTracker propertyChangeTracker = new PropertyChangeTracker();
			PropertyChangeTracker propertyChangeTracker2 = propertyChangeTracker;
			string propertyName = "FormulaHidden";
			bool formulaHidden = FormulaHidden;
			bool? flag = data.FormulaHidden;
			// An unset incoming flag always counts as changed, even though it reads as false
			// afterwards.
			propertyChangeTracker2.Track(propertyName, formulaHidden != flag.GetValueOrDefault() || !flag.HasValue);
			PropertyChangeTracker propertyChangeTracker3 = propertyChangeTracker;
			string propertyName2 = "Locked";
			bool locked = Locked;
			flag = data.Locked;
			propertyChangeTracker3.Track(propertyName2, locked != flag.GetValueOrDefault() || !flag.HasValue);
			// This must stay after both Track calls, or they would compare the new data with
			// itself.
			this.data = data;
			if (propertyChangeTracker.updatedProperties.Count > 0)
			{
				OnInternalDataChanged();
				foreach (string updatedProperty in propertyChangeTracker.updatedProperties)
				{
					OnPropertyChanged(updatedProperty);
				}
			}
		}
		else
		{
			this.data = data;
		}
	}

	protected void OnPropertyChanged(string name)
	{
		if (this.PropertyChanged != null)
		{
			this.PropertyChanged(this, new PropertyChangedEventArgs(name));
		}
	}

	protected virtual void OnInternalDataChanged()
	{
	}
}
