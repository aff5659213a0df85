/*
 * Wraps a Protection record so bindings see two boolean flags, FormulaHidden and Locked, with an
 * unset (null) value read as false. Each setter writes through only when the stored value differs
 * or is unset, then calls the OnInternalDataChanged hook before raising PropertyChanged. Set swaps
 * in a whole record and notifies once per flag that changed, but the first record assigned raises
 * nothing.
 */
using ExcelLibInterop;
using Spreadsheet.Utils;
using System.ComponentModel;

namespace Spreadsheet.ViewModels;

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
			// A null stored value counts as a change even when value is false, so assigning false
			// still makes the flag explicit.
			if (formulaHidden.GetValueOrDefault() != value || !formulaHidden.HasValue)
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
			if (locked.GetValueOrDefault() != value || !locked.HasValue)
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
			if (Data != value)
			{
				Set(value);
			}
		}
	}

	public event PropertyChangedEventHandler PropertyChanged;

	protected void Set(Protection data)
	{
		// The getters read the old record, so each comparison runs before this.data is replaced.
		if (this.data != null)
		{
			PropertyChangeTracker propertyChangeTracker = new PropertyChangeTracker();
			bool formulaHidden = FormulaHidden;
			bool? newFormulaHidden = data.FormulaHidden;
			propertyChangeTracker.Track("FormulaHidden", formulaHidden != newFormulaHidden.GetValueOrDefault() || !newFormulaHidden.HasValue);
			bool locked = Locked;
			bool? newLocked = data.Locked;
			propertyChangeTracker.Track("Locked", locked != newLocked.GetValueOrDefault() || !newLocked.HasValue);
			this.data = data;
			// The hook runs once for the swap, not once per changed flag.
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
