/*
 * User control that exposes a ProgressMessage string as a dependency property, so a parent can set
 * it or bind it in XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace OfficeSuite.Organizer.App.Wizard.Views.Pages.Internal
{
	/// <summary>
	/// Interaction logic for ProgressBarView.xaml
	/// </summary>
	public partial class ProgressBarView : UserControl
	{
		public ProgressBarView()
		{
			InitializeComponent();
		}	

        public static readonly DependencyProperty ProgressMessageProperty = DependencyProperty.Register(
            nameof(ProgressMessage), typeof(string), typeof(ProgressBarView));
        /// <summary>
        /// The wrapper only forwards to GetValue and SetValue; WPF bindings skip it, so logic
        /// placed in these accessors would not run for bound updates.
        /// </summary>
        public string ProgressMessage
        {
            get { return (string) GetValue(ProgressMessageProperty); }
            set { SetValue(ProgressMessageProperty, value); }
        }
    }
}
