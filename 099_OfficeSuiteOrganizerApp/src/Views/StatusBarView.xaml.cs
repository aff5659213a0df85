using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.Views
{
	public partial class StatusBarView : Wpf.Controls.UserControlBase
	{
		/// <summary>
		/// Only loads the XAML; the markup declares no content of its own.
		/// </summary>
		public StatusBarView()
		{
			InitializeComponent();
		}
	}
}
