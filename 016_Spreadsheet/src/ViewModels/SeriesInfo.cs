/*
 * Holds a series index and a display name for binding; only DisplayName raises PropertyChanged,
 * and only when the new name differs from the current one.
 */
using System.ComponentModel;

namespace Spreadsheet.ViewModels;

public class SeriesInfo : INotifyPropertyChanged
{
	private string _displayName;

	public uint Index { get; set; }

	public string DisplayName
	{
		get
		{
			return _displayName;
		}
		set
		{
			if (_displayName != value)
			{
				_displayName = value;
				RaisePropertyChanged("DisplayName");
			}
		}
	}

	public event PropertyChangedEventHandler PropertyChanged;

	private void RaisePropertyChanged(string propertyName)
	{
		this.PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}
}
