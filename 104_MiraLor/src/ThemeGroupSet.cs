/*
 * Named group item; the name setter raises a change notification on every assignment, even with an
 * unchanged value.
 */
namespace MiraLor
{
	public class ThemeGroupSet : ViewModelBase
	{
		public string ThemeGroupSetName
		{
			get => _themeGroupSetName;
			set
			{
				_themeGroupSetName = value;
				NotifyPropertyChanged("ThemeGroupSetName");
			}
		}
		private string _themeGroupSetName = string.Empty;
	}
}
